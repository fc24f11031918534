/*
 * Wraps Steam user stats in a base class that tracks unsaved local changes, with bool and int
 * subclasses that make the SteamUserStats calls. Changing Value through a subclass setter marks
 * the stat modified and notifies the listener. GetStat then refuses to reload over a pending
 * change unless told to overwrite, and SetStat pushes the local value and clears the flag. Stats
 * flagged as global can also append their daily global history as comma-separated lines.
 */
using System;
using System.Text;
using Telmetra.StarDynasties.Engine.Steam;
using Steamworks;

abstract class SteamStat
{
    protected readonly string Name;
    protected readonly IStatChangeListener Listener;
    protected readonly bool IsGlobalStat;

    /// <summary>
    /// Set by a real Value change, and cleared by SetStat or by a reload.
    /// </summary>
    private bool IsModified;

    public SteamStat(string name, IStatChangeListener listener, bool isGlobalStat)
    {
        Name = name;
        Listener = listener;
        IsGlobalStat = isGlobalStat;
    }

    /// <summary>
    /// With overwrite false, a locally changed value is kept rather than replaced by Steam's; true
    /// discards it.
    /// </summary>
    public void GetStat(bool overwrite)
    {
        if (overwrite || !IsModified)
        {
            IsModified = false;
            GetStatSpecific();
        }
    }

    protected abstract void GetStatSpecific();

    public void SetStat()
    {
        IsModified = false;
        SetStatSpecific();
    }

    protected abstract void SetStatSpecific();

    public void AppendGlobalStat(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        if (IsGlobalStat)
        {
            AppendGlobalStatSpecific(stringBuilder, currentDateTime);
        }
    }

    protected abstract void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime);

    /// <summary>
    /// Subclasses call this only when the value actually changed, and reloads write the backing
    /// field directly, so a reload neither marks the stat nor notifies the listener.
    /// </summary>
    protected void OnStatChanged()
    {
        IsModified = true;
        Listener.OnStatChanged();
    }
}

/// <summary>
/// Kept in Steam as an int stat holding 0 or 1.
/// </summary>
class SteamStatBool : SteamStat
{
    public readonly SteamStatBoolKey Key;
    private bool _Value;

    public SteamStatBool(SteamStatBoolKey key, string name, IStatChangeListener listener, bool isGlobalStat = false)
        : base(name, listener, isGlobalStat)
    {
        Key = key;
    }

    public bool Value
    {
        get { return _Value; }
        set
        {
            if (_Value != value)
            {
                _Value = value;
                OnStatChanged();
            }
        }
    }

    protected override void GetStatSpecific()
    {
        int intValue;
        SteamUserStats.GetStat(Name, out intValue);
        // Any stored int other than 1 reads as false.
        _Value = intValue == 1;
    }

    protected override void SetStatSpecific()
    {
        SteamUserStats.SetStat(Name, _Value ? 1 : 0);
    }

    protected override void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        long[] stats = new long[60];
        // Room for 60 days. The size is passed in bytes, and 60 * sizeof(double) = 480 equals 60
        // longs of 8 bytes. The returned count bounds the loop, so zero or a negative result
        // appends nothing.
        int days = SteamUserStats.GetGlobalStatHistory(Name, stats, (uint) (stats.Length*sizeof (double)));
        for (int i = 0; i < days; i++)
        {
            // Entry i is dated i days before currentDateTime, so i = 0 is that day and i = 1 the
            // day before, and each line reads name,yyyy-MM-dd,value.
            stringBuilder.Append(Environment.NewLine)
                         .Append(Name).Append(",")
                         .Append(currentDateTime.AddDays(-i).ToString("yyyy-MM-dd")).Append(",")
                         .Append(stats[i]);
        }
    }
}

class SteamStatInt : SteamStat
{
    public readonly SteamStatIntKey Key;
    private int _Value;

    public SteamStatInt(SteamStatIntKey key, string name, IStatChangeListener listener, bool isGlobalStat = false)
        : base(name, listener, isGlobalStat)
    {
        Key = key;
    }

    public int Value
    {
        get { return _Value; }
        set
        {
            if (_Value != value)
            {
                _Value = value;
                OnStatChanged();
            }
        }
    }

    protected override void GetStatSpecific()
    {
        int intvalue;
        SteamUserStats.GetStat(Name, out intvalue);
        _Value = intvalue;
    }

    protected override void SetStatSpecific()
    {
        SteamUserStats.SetStat(Name, _Value);
    }

    protected override void AppendGlobalStatSpecific(StringBuilder stringBuilder, DateTime currentDateTime)
    {
        long[] stats = new long[60];
        // Same 60-day buffer, byte size and line format as the bool variant.
        int days = SteamUserStats.GetGlobalStatHistory(Name, stats, (uint) (stats.Length*sizeof (double)));
        for (int i = 0; i < days; i++)
        {
            stringBuilder.Append(Environment.NewLine)
                         .Append(Name).Append(",")
                         .Append(currentDateTime.AddDays(-i).ToString("yyyy-MM-dd")).Append(",")
                         .Append(stats[i]);
        }
    }
}
