/*
 * At Start, activates a list of Activatables when today's date falls inside any configured yearly
 * period. Each DateTimePeriod gives a start and end month and day with no year. CheckPeriods
 * places these in the current year and tests today against them. ActivateIfInPeriod then fires
 * each active Activatable when a period matches. The check runs once per Start or from the Test Me
 * context menu, not continuously.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
class DateTimePeriod {
    [SerializeField] string name;

    public Month startMonth;

    public Month endMonth;

    [Range(1f, 31f)]
    public int startDay= 1;

    [Range(1f, 31f)]
    public int endDay = 1;

    /// <summary>
    /// January is 1 so that casting to int gives the month number DateTime expects.
    /// </summary>
    public enum Month {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}

public class DateTimePeriodSwitcher : MonoBehaviour
{
    [SerializeField] private List<DateTimePeriod> _timePeriods;
    [SerializeField] private List<Activatable> myActivatables;

    public void Start() {
        UseMe();
    }

    public bool CheckPeriods() {
        bool result = false;
        DateTime startDateTime = new DateTime();
        DateTime endDateTime = new DateTime();
        for (int i = 0; i < _timePeriods.Count; i++) {
            // Days past the end of the month are clamped, so February 31 becomes 28 or 29
            // depending on the current year.
            startDateTime = new DateTime(DateTime.Now.Year, (int)_timePeriods[i].startMonth, Math.Min(_timePeriods[i].startDay, DateTime.DaysInMonth(DateTime.Now.Year, (int)_timePeriods[i].startMonth)));
            endDateTime = new DateTime(DateTime.Now.Year, (int)_timePeriods[i].endMonth, Math.Min(_timePeriods[i].endDay, DateTime.DaysInMonth(DateTime.Now.Year, (int)_timePeriods[i].endMonth)));
            // A start after the end means the period wraps past the year's end. For example,
            // December 20 to January 5 matches January 2 through the second condition. Both ends
            // are inclusive.
            if (startDateTime.Date <= endDateTime.Date
                ? (DateTime.Now.Date >= startDateTime.Date && DateTime.Now.Date <= endDateTime.Date)
                : (DateTime.Now.Date >= startDateTime.Date || DateTime.Now.Date <= endDateTime.Date)) {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool IsWithinPeriod(DateTime dateTimeToTest, DateTime myStartDateTime, DateTime myEndDateTime) {
        bool result = false;
        // Both ends are inclusive.
        if (dateTimeToTest.CompareTo(myStartDateTime) >= 0 && dateTimeToTest.CompareTo(myEndDateTime) <= 0) {
            result = true;
        }
        return result;
    }

    public void ActivateIfInPeriod(bool result) {
        // Nothing fires unless this component and its object are active.
        if (result == true && gameObject.activeInHierarchy && isActiveAndEnabled && myActivatables != null && myActivatables.Count > 0) {
            for (int i = 0; i < myActivatables.Count; i++) {
                if (myActivatables[i] != null && myActivatables[i].isActiveAndEnabled && myActivatables[i].gameObject.activeInHierarchy) {
                    myActivatables[i].Activate();
                }
            }
        }
    }

    [ContextMenu("Test Me")]
    public void UseMe() {
        ActivateIfInPeriod(CheckPeriods());
    }
}
