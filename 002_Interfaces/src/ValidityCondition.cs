/*
 * Makes a condition true only between a start moment and an end moment read from XML, with both
 * ends included.
 */
using System;
using UnityEngine;

public class ValidityCondition : ICondition
{
    /// <summary>
    /// DateTime definiton when condition is valid
    /// </summary>
    private DateTime _startDateTime;
    /// <summary>
    /// DateTime definiton when condition isn't valid anymore
    /// </summary>
    private DateTime _endDateTime;

    public ValidityCondition()
    {

    }

    public void Init(XMLNode conditionNode)
    {
        //XML Part
        try
        {
            //Get all attributes
            XMLPropertyManager _propMan = XMLPropertyManager.getInstance;
            XMLNode sDateNode = _propMan.GetNode(conditionNode, "Startdate");
            XMLNode sTimeNode = _propMan.GetNode(conditionNode, "Starttime");

            XMLNode eDateNode = _propMan.GetNode(conditionNode, "Enddate");
            XMLNode eTimeNode = _propMan.GetNode(conditionNode, "Endtime");

            // Each child holds ';'-separated numbers: dates as year;month;day and times as
            // hour;minute;second. A missing node, a missing part or an out-of-range value throws,
            // and the error is reported below with the node's line number.
            string[] sDate = _propMan.GetString(sDateNode).Split(';');
            string[] sTime = _propMan.GetString(sTimeNode).Split(';');
            string[] eDate = _propMan.GetString(eDateNode).Split(';');
            string[] eTime = _propMan.GetString(eTimeNode).Split(';');

            //Generate DateTime
            _startDateTime = GenerateDateTime(sDate, sTime);
            _endDateTime = GenerateDateTime(eDate, eTime);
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

        bool isValid = false;
        DateTime date = DateTime.Now;


        // DateTime.Compare works on ticks alone, so the local DateTime.Now is compared with the
        // parsed values as plain wall-clock times. A start later than the end never matches.
        int sdVal = DateTime.Compare(date, _startDateTime);
        int edVal = DateTime.Compare(date, _endDateTime);


        if (sdVal >= 0 && edVal <= 0)
        {
            isValid = true;
        }

        return isValid;
    }

    private DateTime GenerateDateTime(string[] date, string[] time)
    {
        int year = Convert.ToInt32(date[0]);
        int month = Convert.ToInt32(date[1]);
        int day = Convert.ToInt32(date[2]);
        int hour = Convert.ToInt32(time[0]);
        int minute = Convert.ToInt32(time[1]);
        int second = Convert.ToInt32(time[2]);

        return new DateTime(year, month, day, hour, minute, second);
    }

}
