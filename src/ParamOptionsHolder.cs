using System;
using System.Collections.Generic;

/// <summary>
/// An option whose value is a T: readFunc reads the setting, onApply applies it. The kinds of
/// option differ only in the row that shows the value (Show) and in what a new value may be (Limit).
/// </summary>
public abstract class ParamOptionsHolder<T> : OptionsValueHolder
{
    public Func<T> readFunc;
    public Action<T> onApply;

    public T Value { get; private set; }
    public T PreviousValue { get; private set; }

    public void SetValue(T v)
    {
        Value = Limit(v);
        Show();
        OnChanged();
    }

    /// <summary>
    /// The value kept for a change made on the row; by default the value itself.
    /// </summary>
    protected virtual T Limit(T v)
    {
        return v;
    }

    /// <summary>
    /// Shows Value on the row.
    /// </summary>
    protected abstract void Show();

    protected override void ReadCurrent()
    {
        Value = readFunc != null ? readFunc() : Value;
        Show();
    }

    protected override void ApplyPending()
    {
        onApply?.Invoke(Value);
    }

    public override void ApplyStored()
    {
        onApply?.Invoke(readFunc());
    }

    public override void ConfirmPreviousValue()
    {
        ReadCurrent();
        PreviousValue = Value;
        HasPending = false;
    }

    public override void ReloadPreviousValue()
    {
        // A row never shown has no previous value of its own: the setting is left as stored.
        if (!connected)
        {
            return;
        }
        HasPending = false;
        T stored = readFunc != null ? readFunc() : PreviousValue;
        Value = PreviousValue;
        Show();
        if (!EqualityComparer<T>.Default.Equals(stored, PreviousValue))
        {
            onApply?.Invoke(PreviousValue);
        }
    }
}
