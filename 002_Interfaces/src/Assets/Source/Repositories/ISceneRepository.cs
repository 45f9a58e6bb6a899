using System.Collections.Generic;
using UnityEngine;

namespace Assets.Source.Repositories
{
    /// <summary>
    /// What a scene's XML gives: header values, transitions, conditions, modules, sub-scenes,
    /// commands and triggers.
    /// </summary>
    public interface ISceneRepository : IAsyncRepository
    {
        IScene Scene { get; set; }
        int Playback { get; set; }
        int Level { get; set; }
        ISceneTransition TransitionIn { get; set; }
        ISceneTransition TransitionOut { get; set; }
        List<ICondition> Conditions { get; set; }
        List<GameObject> Modules { get; set; }
        Dictionary<string, Command> Commands { get; set; }
        List<ISequenceTrigger> CommandTriggers { get; set; }
    }
}
