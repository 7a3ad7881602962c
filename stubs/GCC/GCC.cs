// Stand-in for the GCC (Google Client Connect) messaging client: no server can be reached, so nothing is sent and votes stay in memory.
using System;
using System.Collections.Generic;

namespace GCC
{
    public static class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T instance
        {
            get { return _instance ?? (_instance = new T()); }
        }
    }

    public static class MessageUI
    {
        public static event Action<bool> messageAPIActive;
        public static event Action<bool> modAPIActive;
    }

    public class MessagingManager
    {
        public string PC;
    }

    public class MessagingAPI
    {
        private readonly List<string> votes = new List<string>();

        public void SubmitVote(string vote)
        {
            votes.Add(vote);
        }
    }
}
