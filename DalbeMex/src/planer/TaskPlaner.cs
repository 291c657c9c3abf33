/*
 * Decides whether a periodic job is due from its interval and the time of its last run, compared
 * with the local current time. A job that has never run is always due.
 */
using System;

namespace DalbeMex.planer
{
    public class TaskPlaner
    {
        public TaskPlaner(TaskPlanerInterval interval, DateTime? lastRun)
        {
            Interval = interval;
            LastRun = lastRun;
        }

        public bool ShouldRun
        {
            get
            {
                DateTime currentTime = DateTime.Now;

                if (!LastRun.HasValue)
                {
                    return true; // No previous run, execute now
                }

                switch (Interval)
                {
                    case TaskPlanerInterval.EVERYTIME:
                        return true;

                    case TaskPlanerInterval.DAILY:
                        // Compares calendar days, not 24-hour spans, so a run at 23:59 makes the
                        // job due again at 00:00.
                        return currentTime.Date > LastRun.Value.Date;

                    case TaskPlanerInterval.WEEKLY:
                        // Needs a full seven days, so a run at 10:00 is due again from 10:00 on
                        // the same weekday a week later.
                        return currentTime >= LastRun.Value.AddDays(7);

                    case TaskPlanerInterval.MONTHLY:
                        // Any change of calendar month counts, so a run on the 31st makes the job
                        // due on the 1st.
                        return (currentTime.Month != LastRun.Value.Month || currentTime.Year != LastRun.Value.Year);
                    
                    // Interval values without a case are never due.
                    default:
                        return false;
                }
            }
        }


        public TaskPlanerInterval Interval { get; set; }
        public DateTime? LastRun { get; set; }
    }
}
