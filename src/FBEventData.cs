using System.Collections.Generic;

/// <summary>
/// One Facebook app event; eventValue is sent only when usesValue is set.
/// </summary>
public class FBEventData
{
    public string eventName;
    public bool usesValue;
    public float eventValue;
    public Dictionary<string, object> eventParameters;
}
