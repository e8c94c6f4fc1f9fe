using System.Collections.Generic;

/// <summary>
/// One DeltaDNA event; the include flags ask DeltaDNAManager to add the common player fields.
/// </summary>
public class DDNAEventData
{
    public string eventName;
    public bool includeVersion;
    public bool includeAccountAge;
    public bool includeCountryAndGender;
    public bool includeLanguageAndLocale;
    public Dictionary<string, object> eventParameters;
}
