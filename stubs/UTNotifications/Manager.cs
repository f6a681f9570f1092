// Stand-in for UTNotifications (namespace UTNotifications: Manager). No device notifications: each scheduled
// notification is kept in Manager.Instance.ScheduledNotifications and printed with the player loop's output
// ("notification scheduled: <title> in <seconds>s"); cancelling clears them.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public sealed class ScheduledNotification
    {
        internal ScheduledNotification(int id, string title, string text, int triggerInSeconds)
        {
            Id = id;
            Title = title;
            Text = text;
            TriggerInSeconds = triggerInSeconds;
        }

        public int Id { get; }
        public string Title { get; }
        public string Text { get; }
        public int TriggerInSeconds { get; }
    }

    public sealed class Manager
    {
        private static readonly Manager instance = new Manager();
        private readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        public static Manager Instance => instance;

        public bool Initialized { get; private set; }

        public IReadOnlyList<ScheduledNotification> ScheduledNotifications => scheduled.AsReadOnly();

        public bool Initialize(bool willHandleReceivedNotifications)
        {
            Initialized = true;
            return Initialized;
        }

        // A notification with the id of one already scheduled replaces it.
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            scheduled.RemoveAll(n => n.Id == id);
            scheduled.Add(new ScheduledNotification(id, title, text, triggerInSeconds));
            UnityEngine.PlayerLoop.Print("notification scheduled: " + title + " in " + triggerInSeconds + "s");
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
