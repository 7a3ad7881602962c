// Stand-in for the ARCHITECT task client of the GCC server: tasks are kept in memory and the points are summed from them.
using System;
using System.Collections.Generic;

namespace ARCHITECT
{
    public class ArchitectTask
    {
        internal readonly string sentinel;
        internal readonly int unique;
        internal readonly int value;

        public ArchitectTask(string sentinel, int unique, int value)
        {
            this.sentinel = sentinel;
            this.unique = unique;
            this.value = value;
        }
    }

    public class ArchitectsAPI
    {
        private static ArchitectsAPI _instance;

        public static ArchitectsAPI instance
        {
            get { return _instance ?? (_instance = new ArchitectsAPI()); }
        }

        public void SubmitArchitectTask(ArchitectTask task)
        {
            ArchitectsManager.instance.Record(task);
        }
    }

    public class ArchitectsManager
    {
        private static ArchitectsManager _instance;
        private readonly List<ArchitectTask> tasks = new List<ArchitectTask>();

        public static event Action<int> architectPointsUpdated;

        public static ArchitectsManager instance
        {
            get { return _instance ?? (_instance = new ArchitectsManager()); }
        }

        public int architectPoints
        {
            get
            {
                int points = 0;
                foreach (ArchitectTask task in tasks)
                {
                    points += task.value;
                }
                return points;
            }
        }

        // A task (sentinel and unique number) counts once; submitting it again earns nothing.
        internal void Record(ArchitectTask task)
        {
            foreach (ArchitectTask done in tasks)
            {
                if (done.sentinel == task.sentinel && done.unique == task.unique)
                {
                    return;
                }
            }
            tasks.Add(task);
            if (architectPointsUpdated != null)
            {
                architectPointsUpdated(architectPoints);
            }
        }
    }
}
