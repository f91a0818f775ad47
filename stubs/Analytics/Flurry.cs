// Stand-in for Flurry analytics (an outside SDK, not in this repo): logged events are printed as
// `[Flurry] name {key=value, ...}` instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public class Flurry : MonoSingleton<Flurry>
    {
        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            List<string> pairs = new List<string>();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> p in parameters)
                    pairs.Add(p.Key + "=" + p.Value);
            }
            System.Console.Out.WriteLine("[Flurry] " + eventName + " {" + string.Join(", ", pairs) + "}");
        }
    }
}
