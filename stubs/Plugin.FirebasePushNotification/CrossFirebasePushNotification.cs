// Stand-in for the Firebase push-notification plugin (no registry serves it). It sends and receives
// nothing: Subscribe only keeps the topics, where a caller can read them back.
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        readonly List<string> topics = new List<string>();

        public string[] SubscribedTopics
        {
            get { lock (topics) return topics.ToArray(); }
        }

        public void Subscribe(string topic)
        {
            lock (topics)
            {
                if (!topics.Contains(topic))
                    topics.Add(topic);
            }
        }
    }
}
