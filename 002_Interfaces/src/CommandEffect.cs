using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Executes copies of a command on several modules, one after another with a delay.
/// </summary>
public class CommandEffect : MonoBehaviour
{
    public bool Triggered = false;  // Has this effect been triggered
    public float StartTime = 0.0f;      // When to start the effect

    private List<Command> _commands;  // Container for subcommands to be executed during the effect
    private float _delay;     // The delay between commands for the effect

    private float _effectTime = 0.0f;  // The effect timer
    private int _commandIndex = 0;   // The current command being executed.

    public CommandEffect()
    {
    }

    /// <summary>
    /// Crude runtime initializer.
    /// </summary>
    /// <param name="command">The base command that all child commands are going to be based off of.</param>
    /// <param name="modules">List of modules to be applied to the child commands</param>
    /// <param name="startTime">When the effect should be triggered</param>
    /// <param name="delay">Delay of each successive effect</param>
    public void Init(Command command, List<Module2D> modules, float startTime, float delay)
    {
        // Update stays off until Execute so no time accumulates before the effect starts.
        this.enabled = false;   // Turn off the update method for our behavior.

        // Create a list of commands copied from the param
        _commands = new List<Command>();

        // Iterate through all of the modules and assign copys of the command to the module in question.

        modules.ForEach(x => AddCommand(command, x));

        // Assign the start time of the effect.
        StartTime = startTime;
        _delay = delay;    

      

    }

    /// <summary>
    /// Helper function to destinguish commands for runtime instantiation.
    /// </summary>
    /// <param name="cmd">Original command</param>
    /// <param name="mod">Target module</param>
    private void AddCommand(Command cmd, Module mod)
    {

        // Create the command
        var command = mod.gameObject.AddComponent(cmd.GetType()) as Command;

        // Initialize the command which clones additional data specific to the command.
        // CAUTION: We are using the command designation -- make sure that it doesn't need to be overwritten or changed.
        command.Init(cmd);
        // Every clone gets the same suffix, so names stay distinct only if module names differ.
        command.CommandName = mod.name + "cmd1";

        // Add it to the bucket.
        _commands.Add(command);

        // Assign a refering scene to the command.
        command.ReferingScene = mod._ReferingScene;


    }


    public void Reset()
    {
        Triggered = false;
        this.enabled = false;

        // Clears each clone's state so the sequence can replay from the first module.
        _commands.ForEach(x => x.OnReset()); ;  // Reset all instances of the commands clone.
      
        // Reset our internals.
        _effectTime = 0.0f;
        _commandIndex = 0;
    }

    /// <summary>
    /// When the schedule fires off we should be notified and be able to execute our effect
    /// as a sequenced list of commands.
    /// </summary>
    public void Execute()
    {       
        Triggered = true;  // We have been triggered
        this.enabled = true;  // We want to be able to listen to select method calls at this point so turn on our update.

        // Fire off our first command in the overall sequence, and move to the next command.
        _commands[_commandIndex].Execute();
        _commandIndex++;
    }

    /// <summary>
    /// We only need listen to the update method when we want to track our elapsed time before firing off our subsequent commands.
    /// </summary>
    void Update()
    {
        // If we have finsihed with the effect set our enabled status to false & return before doing anything else.
        if (_commandIndex == _commands.Count)
        {
            
            this.enabled = false;
            return;
        }

        // Delay is measured from the previous command's start, so with delay 0.5 and three modules
        // commands fire at roughly 0, 0.5 and 1.0 seconds.
        _effectTime += Time.deltaTime;  // accumulate elasped time since last command

        // A delay of zero or less fires one command per frame, not all at once.
        if(_effectTime >= _delay)
        {
            _commands[_commandIndex].Execute();  // Execute the next command.

            _effectTime = 0.0f;  // Reset our local time-counter
            _commandIndex++;
        }
    }

}
