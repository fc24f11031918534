using UnityEngine;

/// <summary>An upright bar with its zero in the middle: positive values fill upwards, negative ones downwards.</summary>
internal class VerticalBarController : BarController
{
    public static VerticalBarController Create(GameObject parent, string name)
    {
        VerticalBarController bar = UIFactory.CreateWithComponent<VerticalBarController>(name, parent);
        bar.IsVertical = true;
        bar.ZeroPoint = ZeroPointEnum.Middle;
        return bar;
    }

    public void SetValue(float value)
    {
        Value = value;
    }
}
