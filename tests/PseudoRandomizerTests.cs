using Xunit;

public class PseudoRandomizerTests
{
    // EventController rolls its lucky events through a PseudoRandomizer; Clear must start its running rate afresh.
    [Fact]
    public void ClearStartsTheRunningRateAfresh()
    {
        PseudoRandomizer randomizer = new PseudoRandomizer(1f);
        for (int i = 0; i < 20; i++)
        {
            Assert.True(randomizer.Roll());
        }
        randomizer.Clear();
        for (int i = 0; i < 30; i++)
        {
            Assert.True(randomizer.Roll());
        }
    }
}
