// Stand-in for UnityEngine.Gradient (Unity engine): a colour gradient asset value. The game only stores and hands
// it on (a building's smoke colour); nothing is drawn, so it holds nothing.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
    }
}
