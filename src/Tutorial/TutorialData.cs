using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Lanretor.Events;
using Lanretor.Util;

namespace Tutorial
{
    /// <summary>
    /// One tutorial script, read from Resources/Tutorials/&lt;tutorialKey&gt;.json: a list of steps,
    /// each {"actions": [{"key": ACTION, name: value, ...}], "waitFor": EVENT_KEY}. A step raises
    /// a TutorialActionEvent per action (JSON numbers as boxed float, true/false as bool, text as
    /// string), then waits for its event key (a frame id, did_press_&lt;button&gt;, did_tap_next or
    /// a condition key); a step without one goes straight on. After the last step the tutorial
    /// completes and ignores further events.
    /// </summary>
    public class TutorialData : ScriptableObject
    {
        public string tutorialKey;

        public event Action<string> OnTutorialComplete;

        class Step
        {
            public List<JObject> actions = new List<JObject>();
            public string waitFor;
        }

        List<Step> steps;
        int stepIndex;
        bool completed;

        public void Start()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Tutorials", tutorialKey + ".json");
            steps = JsonConvert.DeserializeObject<List<Step>>(File.ReadAllText(path));
            stepIndex = -1;
            completed = false;
            NextStep();
        }

        public void ReceiveEvent(string key)
        {
            if (!completed && steps[stepIndex].waitFor == key)
            {
                NextStep();
            }
        }

        void NextStep()
        {
            stepIndex++;
            if (stepIndex >= steps.Count)
            {
                completed = true;
                if (OnTutorialComplete != null)
                {
                    OnTutorialComplete(tutorialKey);
                }
                return;
            }
            Step step = steps[stepIndex];
            foreach (JObject action in step.actions)
            {
                Hashtable table = new Hashtable();
                foreach (JProperty property in action.Properties())
                {
                    if (property.Name != "key")
                    {
                        table[property.Name] = ToValue(property.Value);
                    }
                }
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new TutorialActionEvent((string)action["key"], table));
            }
            if (string.IsNullOrEmpty(step.waitFor))
            {
                NextStep();
            }
        }

        static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return (float)token;
                default:
                    return (string)token;
            }
        }
    }
}
