using System;
using System.Collections.Generic;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;
using Cimetrix.Value;

namespace TALTALOR.PeripheralProxy
{
    public static class Program
    {
        public static void Main()
        {
            var lightTower = new LightTowerProxy("LightTower", null, null, new Stubs.WaferStage("WaferStage"));
            // The tower registers its services here, before the first line is posted. The loop
            // ends when standard input closes.
            lightTower.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                PostRequest(lightTower.Name, line);
            }
        }

        /// <summary>
        /// Posts one line, "Service [Key=Value ...]", as a request to the provider. A whole number
        /// becomes a short, anything else stays text.
        /// </summary>
        public static void PostRequest(string provider, string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            var request = new Request(provider, words[0]);
            for (int i = 1; i < words.Length; i++)
            {
                // The word "Red=2" gives key "Red" with the value 2 as a short. "Red" alone gives
                // an empty text value, and "Red=70000" is outside the short range, so its value
                // stays text.
                string[] pair = words[i].Split('=', 2);
                string text = pair.Length > 1 ? pair[1] : "";
                short number;
                object value = short.TryParse(text, out number) ? number : text;
                request.Parameters.Add(new KeyValuePair<string, CxValue>(pair[0], new CxValue(value)));
            }
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostRequest(request);
        }
    }
}
