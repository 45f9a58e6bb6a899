/*
 * Plain holder pairing a command's XML node with a scene repository.
 */
using Assets.Source.Repositories;
using UnityEngine;

class CommandRepository: ICommandRepository
{
    public CommandRepository()
	{
	}

    public XMLNode Node { get; set; }

    public ISceneRepository SceneRepository { get; set; }
}
