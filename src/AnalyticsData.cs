using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// An analytics payload. Its public fields become the parameters of one DeltaDNA event and one
/// Facebook app event, both named after the class without "Data" in camel case
/// (RunStartedData → "runStarted"); enum values are sent as their names.
/// </summary>
public abstract class AnalyticsData
{
    public virtual List<DDNAEventData> GetDDNAEvents()
    {
        return new List<DDNAEventData> { new DDNAEventData { eventName = EventName, eventParameters = GetParameters() } };
    }

    public virtual List<FBEventData> GetFBEvents()
    {
        return new List<FBEventData> { new FBEventData { eventName = EventName, eventParameters = GetParameters() } };
    }

    protected string EventName
    {
        get
        {
            string name = GetType().Name;
            if (name.EndsWith("Data"))
            {
                name = name.Substring(0, name.Length - 4);
            }
            return new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy().GetPropertyName(name, false);
        }
    }

    protected Dictionary<string, object> GetParameters()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(this);
            parameters[field.Name] = value is Enum ? value.ToString() : value;
        }
        return parameters;
    }
}
