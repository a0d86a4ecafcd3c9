// Stand-in for the Stomt feedback SDK (Stomt): an online feedback service that is never reachable here. The popup's
// events exist but never fire (no widget opens, nothing is sent); StomtAPI keeps the labels and custom data it is given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stomt
{
    public class StomtPopup : MonoBehaviour
    {
        public static event Action OnStomtSend;
        public static event Action OnWidgetOpen;
        public static event Action OnWidgetClosed;
    }

    public class StomtAPI : MonoBehaviour
    {
        public string[] Labels = new string[0];

        private readonly Dictionary<string, string> customKeyValuePairs = new Dictionary<string, string>();

        public void AddCustomKeyValuePair(string key, string value)
        {
            customKeyValuePairs[key] = value;
        }
    }
}
