/*
 * Decides whether the current local time falls inside any of a list of weekly show windows read
 * from XML. Init turns each show element into a ShowTime holding an optional calendar week, an
 * optional set of weekdays and a start and end time of day. IsValid then tests the current time
 * against each entry and succeeds on the first match. Init must run before IsValid, since the list
 * is created there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Timeconditionclass
/// </summary>
public class ShowtimeCondition : ICondition
{
    /// <summary>
    /// Internal class for holding a timedefinition
    /// </summary>
    protected class ShowTime
    {
        public int Week;
        public List<DayOfWeek> Days;
        public TimeSpan StartTime;
        public TimeSpan EndTime;

        /// <summary>
        /// Week numbers follow the calendar, week rule and first weekday of the current culture,
        /// read when each ShowTime is created, so the same date can fall in different weeks under
        /// different cultures.
        /// </summary>
        private CalendarWeekRule _weekRule = DateTimeFormatInfo.CurrentInfo.CalendarWeekRule;
        private Calendar _calender = DateTimeFormatInfo.CurrentInfo.Calendar;
        private DayOfWeek _firstDayOfWeek = DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;

        public bool IsValid(DateTime timeToCheck)
        {
            // A Week of 0, the value when no week attribute is given, matches every week; a null
            // Days list likewise matches every weekday.
            if (Week != 0)
            {
                if (Week != _calender.GetWeekOfYear(timeToCheck, _weekRule, _firstDayOfWeek))
                {
                    return false;
                }
            }
            if (Days != null)
            {
                if (!Days.Contains(timeToCheck.DayOfWeek))
                {
                    return false;
                }
            }
            // Seconds are dropped and both ends are inclusive, so 14:37:50 becomes 14:37 and still
            // matches a window ending at 14:37. A window crossing midnight, such as 22:00 to
            // 02:00, matches no time, since no value is both at least 22:00 and at most 02:00.
            TimeSpan checkTime = new TimeSpan(timeToCheck.Hour, timeToCheck.Minute, 0);
            return (checkTime >= StartTime && checkTime <= EndTime);
        }
    }

    private List<ShowTime> showList;
    
    public ShowtimeCondition()
    {

    }

    public void Init(XMLNode conditionNode)
    {
        //XML Part
        try
        {
            XMLPropertyManager _propMan = XMLPropertyManager.getInstance;
            //Get all show-Nodes
            XMLNodeList show = _propMan.GetNodeList(conditionNode, "show");

            showList = new List<ShowTime>();
            foreach (XMLNode current in show)
            {
                XMLPropertyAttributes attrib = _propMan.GetAttributes(current);
                ShowTime st = new ShowTime();
                if (attrib.HasAttribute("week"))
                {
                    st.Week = attrib.GetInt("week");
                }
                
                if (attrib.HasAttribute("days"))
                {
                    // Days are two-letter tokens split on ';', such as Mo;We;Fr. Unknown tokens
                    // are skipped, so a value made only of unknown tokens gives an empty list that
                    // matches no day.
                    string[] days = attrib.GetString("days").Split(';');
                    st.Days = new List<DayOfWeek>();
                    foreach (string day in days)
                    {
                        switch (day)
                        {
                            case "Mo":
                                st.Days.Add(DayOfWeek.Monday);
                                break;
                            case "Tu":
                                st.Days.Add(DayOfWeek.Tuesday);
                                break;
                            case "We":
                                st.Days.Add(DayOfWeek.Wednesday);
                                break;
                            case "Th":
                                st.Days.Add(DayOfWeek.Thursday);
                                break;
                            case "Fr":
                                st.Days.Add(DayOfWeek.Friday);
                                break;
                            case "Sa":
                                st.Days.Add(DayOfWeek.Saturday);
                                break;
                            case "Su":
                                st.Days.Add(DayOfWeek.Sunday);
                                break;
                        }
                    }
                }
                // startTime is required as hour;minute. A missing attribute or a part that is not
                // a number throws, and the error is reported below with the node's line number.
                string[] startTime = attrib.GetString("startTime").Split(';');
                st.StartTime = new TimeSpan(Convert.ToInt32(startTime[0]), Convert.ToInt32(startTime[1]), 0);
                //Add defaultValues if no endTime is existing
                string[] endTime = new string[] { "23", "59" };
                if (attrib.HasAttribute("endTime"))
                {
                    endTime = attrib.GetString("endTime").Split(';');
                }
                // Without endTime the window runs to 23:59, which, with seconds dropped, covers
                // the rest of the day.
                st.EndTime = new TimeSpan(Convert.ToInt32(endTime[0]), Convert.ToInt32(endTime[1]), 0);
                
                //Add to list
                showList.Add(st);
            }
        }
        catch (Exception ex)
        {
            throw new ConditionException("Condition could not be created. Line: " + conditionNode.LineNumber + ". Info :" + ex.Message);
        }
    }
    
    /// <summary>
    /// Checks at runtime if condition is valid
    /// </summary>
    /// <returns>True if condition is valid</returns>
    public bool IsValid()
    {
        DateTime now = DateTime.Now;

        bool isValid = showList.Count == 0;
        // Any one show entry has to match the current time; with no entries the condition is always
        // valid.
        foreach(ShowTime current in showList)
        {
            if (current.IsValid(now))
            {
                isValid = true;
                break;
            }
        }
        return isValid;
    }
}
