/*
 * Turns each condition XML node into a ShowtimeCondition or ValidityCondition, initialises it from
 * its node and adds it to Conditions, running as a coroutine on the shared Coroutiner. The first
 * unknown type or ConditionException stops the loop and sets Result to a failure that names the
 * scene; conditions built before it stay in the list. Callers wait on the Coroutine returned by
 * Run before reading Conditions or Result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Source.Slug.Threading;
using UnityEngine;

namespace Assets.Source.Task
{
    /// <summary>
    /// Builds the scene's conditions from its Condition nodes. The type attribute names the
    /// condition: "Showtime" or "Validity" (with or without the "Condition" suffix).
    /// </summary>
    public class CreateConditionsTask : AsyncTask
    {
        private readonly XMLNodeList _conditionNodes;

        public CreateConditionsTask(XMLNodeList conditionNodes, string sceneName)
            : base(sceneName)
        {
            _conditionNodes = conditionNodes;
        }

        public List<ICondition> Conditions { get; set; }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateConditions(this));
        }

        private IEnumerator CreateConditions(CreateConditionsTask task)
        {
            // A new list on each run, so a second run does not keep the first run's conditions.
            Conditions = new List<ICondition>();
            foreach (XMLNode conditionNode in _conditionNodes)
            {
                string type = conditionNode.GetValue("@type") ?? string.Empty;
                ICondition condition;
                // Every "condition" is cut after lowercasing, so "ShowtimeCondition" gives
                // "showtime"; a missing attribute becomes an empty string and fails here.
                switch (type.ToLowerInvariant().Replace("condition", string.Empty))
                {
                    case "showtime":
                        condition = new ShowtimeCondition();
                        break;
                    case "validity":
                        condition = new ValidityCondition();
                        break;
                    default:
                        task.Result = new AsyncTaskGenericFailure { Error = SceneName + " :unknown condition type '" + type + "' in line " + conditionNode.LineNumber };
                        yield break;
                }
                try
                {
                    condition.Init(conditionNode);
                }
                catch (ConditionException ex)
                {
                    task.Result = new AsyncTaskGenericFailure { Error = SceneName + " :" + ex.Message };
                    yield break;
                }
                Conditions.Add(condition);
            }
        }
    }
}
