/*
 * Names how often a scheduled job runs, numbered from 1.
 */
namespace DalbeMex.planer {
    public enum TaskPlanerInterval {
        EVERYTIME = 1,
        DAILY = 2,
        WEEKLY = 3,
        MONTHLY = 4
    }   
}
