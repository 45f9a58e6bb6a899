/*
 * Builds one scene's runtime parts from its XML description: header values, conditions,
 * transitions, layers, rights, UI flow, styles, modules, commands, triggers and finally
 * sub-scenes. LoadAsync is a coroutine that runs these steps in a fixed order and stops at the
 * first failure, copying it into the caller's AsyncTask.Result. Modules come before commands
 * because each command is added as a component to its target module's GameObject. Commands come
 * before triggers because every trigger resolves its command by name through GetCommand. Names
 * starting with "{=" refer upward through Scene.Parent to modules or commands of enclosing scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Slug.Threading;
using Assets.Source.Task;
using UnityEngine;

namespace Assets.Source.Repositories
{
    public class SceneRepository : ISceneRepository
    {
        /// <summary>
        /// Set once in the constructor; in this class it is read only when sub-scenes are created
        /// at the end of LoadAsync.
        /// </summary>
        private readonly ISceneManager _sceneManager;

        public SceneRepository(IScene scene)
        {
            // The scene manager is read from the scene here because the sub-scene step at the end
            // of LoadAsync uses this stored copy.
            _sceneManager = scene.SceneManager;
            Scene = scene;
            // Fills both transitions with SceneNoTransition instances, and Modules, Commands,
            // SubScenes and CommandTriggers with empty collections, so they exist before LoadAsync
            // runs. Conditions and Level are left unset until loading.
            ResetToDefault(scene);
        }

        #region ISceneRepository Members

        public IScene Scene { get; set; }
        /// <summary>
        /// Starts at 1 from ResetToDefault and is replaced by the value parsed from the scene
        /// header.
        /// </summary>
        public int Playback { get; set; }
        public int Level { get; set; }
        public ISceneTransition TransitionIn { get; set; }
        public ISceneTransition TransitionOut { get; set; }
        /// <summary>
        /// Stays null until LoadAsync reaches the conditions step, because ResetToDefault does not
        /// set it.
        /// </summary>
        public List<ICondition> Conditions { get; set; }
        public List<GameObject> Modules { get; set; }
        public List<IScene> SubScenes { get; set; }
        /// <summary>
        /// Keyed by each command's name attribute; CreateCommands rejects duplicate names with
        /// CommandParsingException.
        /// </summary>
        public Dictionary<string, Command> Commands { get; set; }
        /// <summary>
        /// Filled by CreateSequences. A commandEnd trigger whose command attribute starts with "{="
        /// is handed to that command's scene instead of being stored here.
        /// </summary>
        public List<ISequenceTrigger> CommandTriggers { get; set; }

        #endregion

        #region IAsyncRepository Members

        /// <summary>
        /// Being an iterator, this does nothing until something enumerates it. A failing step
        /// copies its failure into task.Result and ends with yield break, so later steps never run
        /// on a partly built scene. Only the file load, layer definitions, the preload wait and
        /// sub-scene creation yield; the other tasks are run synchronously and their Result is read
        /// right after Run returns.
        /// </summary>
        public System.Collections.IEnumerator LoadAsync(AsyncTask task)
        {
            // "SUM" brackets everything up to sub-scene creation, and each step below has its own
            // Start/End pair.
            PerfMeasure.Instance.Start("SUM");
            string sceneUrl = Scene.Name;

            // A Scene.Name ending in "</Scene>" is treated as inline XML and passed to the loader
            // as is. Any other name becomes a file URL through GetUrlByName; for example "Intro"
            // becomes the external path plus "Intro/Intro.xml".
            var isXML = Scene.Name.EndsWith("</Scene>");
            if (!isXML)
            {
                sceneUrl = GetUrlByName(Scene.Name);
            }

            PerfMeasure.Instance.Start("LOD");
            var loadingTask = new LoadSceneNodeTask(sceneUrl, isXML);
            // The loader's Run() result is yielded, so the coroutine waits for the file load
            // before its Result is checked.
            yield return loadingTask.Run();
            if (loadingTask.Result is IAsyncTaskFailure)
            {
                task.Result = loadingTask.Result;
                yield break;
            }

            // Root node of the parsed scene; every later step reads from it.
            var node = loadingTask.SceneNode;
            PerfMeasure.Instance.End("LOD");

            PerfMeasure.Instance.Start("HED");
            // Playback and Level are copied to this repository only after the header task has
            // succeeded.
            var sceneDataTask = new CreateSceneDataTask(node, Scene.Name);
            sceneDataTask.Run();
            if (sceneDataTask.Result is IAsyncTaskFailure)
            {
                task.Result = sceneDataTask.Result;
                yield break;
            }

            Playback = sceneDataTask.Playback;
            Level = sceneDataTask.Level;
            PerfMeasure.Instance.End("HED");

            //conditions
            PerfMeasure.Instance.Start("CND");
            // Reset to an empty list first, so a scene without a Conditions element ends up with
            // no conditions instead of null.
            Conditions = new List<ICondition>();
            var conditionsNodes = node.GetNodeList("Scene>0>Conditions>0>Condition");
            if (conditionsNodes != null)
            {
                var conditionsTask = new CreateConditionsTask(conditionsNodes, Scene.Name);
                conditionsTask.Run();
                if (conditionsTask.Result is IAsyncTaskFailure)
                {
                    task.Result = conditionsTask.Result;
                    yield break;
                }
                Conditions = conditionsTask.Conditions;
            }
            PerfMeasure.Instance.End("CND");

            PerfMeasure.Instance.Start("TRN");
            // Transitions are always replaced here, overwriting the SceneNoTransition defaults
            // from the constructor.
            var transitionsTask = new CreateTransitionsTask(node, Scene);
            transitionsTask.Run();
            if (transitionsTask.Result is IAsyncTaskFailure)
            {
                task.Result = transitionsTask.Result;
                yield break;
            }

            TransitionIn = transitionsTask.TransitionIn;
            TransitionOut = transitionsTask.TransitionOut;
            PerfMeasure.Instance.End("TRN");

            PerfMeasure.Instance.Start("LAY");
            // A missing LayerDefinitions element skips this step. Unlike the neighbouring steps,
            // layer creation is yielded, so it may span several frames.
            var layerNode = node.GetNode("Scene>0>LayerDefinitions>0");
            if (layerNode != null)
            {
                var layerDefinitionTask = new CreateLayerDefinitionTask(layerNode, Scene.Name);
                yield return layerDefinitionTask.Run();
                if (layerDefinitionTask.Result is IAsyncTaskFailure)
                {
                    task.Result = layerDefinitionTask.Result;
                    yield break;
                }
            }
            PerfMeasure.Instance.End("LAY");

            PerfMeasure.Instance.Start("RIG");
            // Unlike conditions and layers, rights and UI flow run even when their element is
            // absent; whatever GetNode returns is passed to the task.
            var rightsTask = new CreateRightsTask(node.GetNode("Scene>0>Rights>0"), Scene.Name);
            rightsTask.Run();
            if (rightsTask.Result is IAsyncTaskFailure)
            {
                task.Result = rightsTask.Result;
                yield break;
            }
            // Rights and UI flow results are stored on the scene object itself, not on this
            // repository.
            Scene.Rights = rightsTask.Rights;
            PerfMeasure.Instance.End("RIG");

            PerfMeasure.Instance.Start("FLW");
            var UIFlowTask = new CreateUIFlowTask(node.GetNode("Scene>0>UIFlow>0"), Scene.Name);
            UIFlowTask.Run();
            if (UIFlowTask.Result is IAsyncTaskFailure)
            {
                task.Result = UIFlowTask.Result;
                yield break;
            }
            Scene.UIFlowElements = UIFlowTask.UIFlowElements;
            Scene.UIFlowType = UIFlowTask.UIFlowType;
            Scene.UIFlowDefaultModule = UIFlowTask.UIFlowDefaultModule;
            Scene.UIFlowRememberPosition = UIFlowTask.UIFlowRememberPosition;
            PerfMeasure.Instance.End("FLW");

            // Styles and modules are built by code that throws on bad XML. The catch turns any
            // exception into an AsyncTaskGenericFailure prefixed with the scene name, for example
            // "Intro: Name not declared. Line: 12".
            try
            {
                PerfMeasure.Instance.Start("STY");
                CreateStyles(node);
                PerfMeasure.Instance.End("STY");
            }
            catch (Exception ex)
            {
                task.Result = new AsyncTaskGenericFailure { Error = Scene.Name + ": " + ex.Message };
                yield break;
            }

            //modules
            try
            {
                PerfMeasure.Instance.Start("MOD");
                CreateModules(node);
                PerfMeasure.Instance.End("MOD");
            }
            catch (Exception ex)
            {
                task.Result = new AsyncTaskGenericFailure { Error = Scene.Name + ": " + ex.Message };
                yield break;
            }

            PerfMeasure.Instance.Start("PRE");
            // Polls once per frame (yield return null) until PreloadManager reports completion,
            // then fails the load if it recorded an error. Commands are created only after this
            // wait.
            while (!PreloadManager.Instance.IsLoadingComplete())
            {
                yield return null;
            }

            var loadingError = PreloadManager.Instance.ErrorOccurred();
            if (loadingError != null)
            {
                task.Result = new AsyncTaskGenericFailure { Error = Scene.Name + ": " + loadingError.Message };
                yield break;
            }
            PerfMeasure.Instance.End("PRE");

            //commands
            try
            {
                // Commands must exist before sequences, since every trigger looks up its command
                // through GetCommand, which throws CommandNotFoundException for an unknown name.
                // This failure message also carries the exception type and stack trace.
                PerfMeasure.Instance.Start("CMD");
                CreateCommands(node);
                PerfMeasure.Instance.End("CMD");

                PerfMeasure.Instance.Start("SEQ");
                CreateSequences(node);
                PerfMeasure.Instance.End("SEQ");
            }
            catch (Exception ex)
            {
                task.Result = new AsyncTaskGenericFailure { Error = Scene.Name + ": " + ex.GetType() + ": " + ex.Message + " " + ex.StackTrace };
                yield break;
            }

            // Scenes implementing ISceneLoadable receive this repository once commands and
            // triggers exist, before sub-scenes are created.
            var sceneLoadable = Scene as ISceneLoadable;
            if (sceneLoadable != null)
            {
                sceneLoadable.Init(this);
            }

            PerfMeasure.Instance.End("SUM");

            // Runs after "SUM" ends, so sub-scene time is not in that total. By this point this
            // scene's modules and commands already exist.
            var subsceneTask = new CreateSubScenesTask(node, _sceneManager, Scene);
            yield return subsceneTask.Run();

            // Each module is notified only after sub-scene creation has been waited on; entries
            // added by CreateModule carry the Module component attached there.
            Modules.ForEach(x=> x.GetComponent<Module>().OnSceneLoaded());
        }

        #endregion

        /// <summary>
        /// Called only from the constructor. The transitions get the scene, with false for the in
        /// transition and true for the out transition.
        /// </summary>
        private void ResetToDefault(IScene scene)
        {
            Playback = 1;
            TransitionIn = new SceneNoTransition(scene, false);
            TransitionOut = new SceneNoTransition(scene, true);
            Modules = new List<GameObject>();
            Commands = new Dictionary<string, Command>();
            SubScenes = new List<IScene>();
            CommandTriggers = new List<ISequenceTrigger>();
        }

        /// <summary>
        /// A missing Styles element means no styles. Each Style child goes through CreateStyle, and
        /// a StyleException from an unnamed style leaves the loop.
        /// </summary>
        private void CreateStyles(XMLNode node)
        {
            var styleNodes = node.GetNodeList("Scene>0>Styles>0>Style");
            if (styleNodes != null)
            {
                foreach (XMLNode styleNode in styleNodes)
                {
                    CreateStyle(styleNode);
                }
            }
        }

        /// <summary>
        /// Modules are built in document order. The first exception leaves the loop, so modules
        /// built before it stay in Modules and later ones are never built.
        /// </summary>
        private void CreateModules(XMLNode node)
        {
            var moduleNodes = node.GetNodeList("Scene>0>Modules>0>Module");

            if (moduleNodes == null)
                return;

            foreach (XMLNode moduleNode in moduleNodes)
            {
                CreateModule(moduleNode);
            }
        }

        /// <summary>
        /// Try to load a module with the given name. If it is not yet loaded then return null
        /// </summary>
        /// <param name="moduleName">Name of the module to search</param>
        /// <returns>Module if found or null if not</returns>
        public GameObject GetModule(string moduleName)
        {
            // Searches only this scene's own Modules, matching GameObject.name, which CreateModule
            // sets from the name attribute.
            if (Modules.Exists(x => x.name == moduleName))
                return Modules.Find(x => x.name == moduleName);
            return null;
        }

        /// <summary>
        /// Create a new Style from the given XMLNodeList containing a style definition
        /// </summary>
        /// <param name="styleNode">XMLNodeList containing a style as subnodes</param>
        public void CreateStyle(XMLNode styleNode)
        {
            // A style needs a name attribute. The Style is built from the whole node and
            // registered in the shared StyleLibrary together with this scene.
            XMLPropertyManager xmlProperty = XMLPropertyManager.getInstance;
            if (!(xmlProperty.GetAttributes(styleNode)).HasAttribute("name"))
            {
                throw new StyleException("Name not declared. Line: " + styleNode.LineNumber);
            }

            Style newStyle = new Style(styleNode, Scene);
            StyleLibrary.Instance.AddStyle(newStyle, Scene);
        }

        /// <summary>
        /// Create a new Module from the given XMLNodeList containing a module definition
        /// </summary>
        /// <param name="moduleNode">XMLNode list that contains the module definitions</param>
        public GameObject CreateModule(XMLNode moduleNode)
        {
            PerfMeasure.Instance.Start("CreateModule FindObjectOfType");
            // The ModuleFactory is located among the loaded Unity objects on every call; it maps
            // the XML type attribute to a class name.
            ModuleFactory moduleFactory = (UnityEngine.Object.FindObjectOfType(typeof(ModuleFactory)) as ModuleFactory);
            PerfMeasure.Instance.End("CreateModule FindObjectOfType");

            PerfMeasure.Instance.Start("CreateModule HasAttribute");

            XMLPropertyManager xmlProperty = XMLPropertyManager.getInstance;

            // type and name are required and throw ModuleException with the XML line when absent.
            // visible and rememberfocus default to true, and righttype defaults to empty.
            string type = string.Empty;
            if (xmlProperty.GetAttributes(moduleNode).HasAttribute("type"))
            {
                type = xmlProperty.GetAttributes(moduleNode).GetString("type");
            }
            else
            {
                throw new ModuleException("Type not declared. Line: " + moduleNode.LineNumber);
            }

            string name = string.Empty;
            if (xmlProperty.GetAttributes(moduleNode).HasAttribute("name"))
            {
                name = xmlProperty.GetAttributes(moduleNode).GetString("name");
            }
            else
            {
                throw new ModuleException("Name not declared. Line: " + moduleNode.LineNumber);
            }


            bool visible = true;
            if (xmlProperty.GetAttributes(moduleNode).HasAttribute("visible"))
            {
                visible = xmlProperty.GetAttributes(moduleNode).GetBool("visible");
            }

            bool rememberfocus = true;
            if (xmlProperty.GetAttributes(moduleNode).HasAttribute("rememberfocus"))
            {
                rememberfocus = xmlProperty.GetAttributes(moduleNode).GetBool("rememberfocus");
            }


            string righttype = string.Empty;
            if (xmlProperty.GetAttributes(moduleNode).HasAttribute("righttype"))
            {
                righttype = xmlProperty.GetAttributes(moduleNode).GetString("righttype");
            }

            PerfMeasure.Instance.End("CreateModule HasAttribute");

            // An empty string from the factory marks an unknown type and fails the load. Otherwise
            // the name is resolved with Type.GetType and added as a component to a new GameObject
            // named after the module.
            string className = moduleFactory.GetComponentByType(type);

            if (className == string.Empty)
            {
                throw new ModuleException("ModuleType " + type + " unknown. Line: " + moduleNode.LineNumber);
            }

            //Add module to SceneEngine
            GameObject moduleObject = new GameObject(name);
            Type classType = Type.GetType(className);
            Module moduleComponent = moduleObject.AddComponent(classType) as Module;

            PerfMeasure.Instance.Start("CreateModule CreateRepository");

            //create repository
            var repository = moduleComponent.CreateRepository();
            PerfMeasure.Instance.End("CreateModule CreateRepository");
            // The module's repository gets this scene repository and its XML node before
            // InitByRepository, so initialisation can read both; PostInit then receives the same
            // node.
            repository.SceneRepository = this;
            repository.Node = moduleNode;

            PerfMeasure.Instance.Start("CreateModule InitByRepository");
            //init
            moduleComponent.InitByRepository(repository);
            PerfMeasure.Instance.End("CreateModule InitByRepository");

            PerfMeasure.Instance.Start("CreateModule PostInit");
            //postinit
            moduleComponent.PostInit(moduleNode);
            PerfMeasure.Instance.End("CreateModule PostInit");

            // Visibility, focus and right type are applied after initialisation, and the
            // GameObject is left inactive.
            moduleComponent.SetVisible(visible);
            moduleObject.SetActive(false);
            moduleComponent.SetRememberFocus(rememberfocus);
            moduleComponent.RightType = righttype;

            // Module names must be unique within the scene. A second module with the same name
            // throws ModuleException with its line number.
            if (!this.Modules.Exists(x => x.name == moduleObject.name))
            {
                PerfMeasure.Instance.Start("CreateModule Add");
                this.Modules.Add(moduleObject);
                PerfMeasure.Instance.End("CreateModule Add");
            }
            else
            {
                throw new ModuleException("Module " + moduleObject.name + " already exists. Line: " + moduleNode.LineNumber);
            }

            return moduleObject;
        }

        /// <summary>
        /// Creates all possible commands of the scene
        /// </summary>
        /// <param name="node">XMLNode in which the "command" nodes are declared</param>
        private void CreateCommands(XMLNode node)
        {
            // Each command is attached as a component to a target GameObject. That is the scene's
            // own GameObject by default, else the local module named in a module child, or, with a
            // "{=" prefix, a module found up the parent-scene chain.
            XMLNodeList nodeList;
            nodeList = node.GetNodeList("Scene>0>Commands>0>Command");

            if (nodeList != null)
            {
                PerfMeasure.Instance.Start("CreateCommands FindObjectOfType");
                CommandsFactory commandFactory = (UnityEngine.Object.FindObjectOfType(typeof(CommandsFactory)) as CommandsFactory);
                PerfMeasure.Instance.End("CreateCommands FindObjectOfType");

                // Replaces the dictionary; a scene with no Commands element keeps the empty one
                // from ResetToDefault.
                Commands = new Dictionary<string, Command>();

                //Build Commands before Triggers/Sequences
                foreach (XMLNode commandNode in nodeList)
                {
                    string commandType = commandNode.GetValue("@type");
                    string commandName = commandNode.GetValue("@name");
                    string commandExecMethod = commandNode.GetValue("@executionmethod");
                    XMLNode moduleNode = commandNode.GetNode("module>0");

                    string moduleName = string.Empty;
                    bool isRef = false;
                    // Default target. It is kept when there is no module child or when that child
                    // is marked as a sub-scene module.
                    GameObject target = Scene.GameObject;

                    if (moduleNode != null)
                    {
                        bool subscenemodule = false;
                        string isSubSceneModule = moduleNode.GetValue("@subscenemodule");

                        // Only the text "true" (any case) sets subscenemodule. An unparsable value
                        // leaves it false through TryParse.
                        if (!string.IsNullOrEmpty(isSubSceneModule))
                            Boolean.TryParse(isSubSceneModule, out subscenemodule);

                        if (!subscenemodule)
                        {
                            moduleName = moduleNode.GetValue("_text");
                            // For example "{=Player" searches parent scenes for a module named
                            // "Player", while "Player" searches only this scene's Modules.
                            isRef = moduleName.StartsWith("{=");
                            PerfMeasure.Instance.Start("CreateCommands searchForGlobalModule");
                            target = !isRef ?
                                // Search for local Modules
                                Modules.Find(x => x.name == moduleName) :
                                // Search for global Modules
                                FindModuleInParentScene(Scene.Parent, moduleName.Substring(2));
                            PerfMeasure.Instance.End("CreateCommands searchForGlobalModule");
                        }
                    }

                    // A Unity object converts to false when it is null or destroyed, so this
                    // branch is skipped when the module lookup found nothing.
                    if (target)
                    {
                        string commandClassName = commandFactory.GetComponentByType(commandType);

                        if (commandClassName != string.Empty)
                        {
                            Type classType = Type.GetType(commandClassName);

                            PerfMeasure.Instance.Start("CreateCommands AddComponent");
                            var command = target.AddComponent(classType) as Command;
                            PerfMeasure.Instance.End("CreateCommands AddComponent");

                            command.ReferingScene = Scene;

                            // Only CommandFunction commands take the executionmethod attribute;
                            // other command types ignore it.
                            var commandFunction = command as CommandFunction;
                            if (commandFunction != null)
                            {
                                commandFunction.SetExecutionMethod(commandExecMethod);
                            }

                            PerfMeasure.Instance.Start("CreateCommands CreateRepository");
                            var repository = command.CreateRepository();
                            PerfMeasure.Instance.End("CreateCommands CreateRepository");

                            // As with modules, the command repository receives the XML node and
                            // this scene repository before InitByRepository.
                            repository.Node = commandNode;
                            repository.SceneRepository = this;

                            PerfMeasure.Instance.Start("CreateCommands InitByRepository");
                            command.InitByRepository(repository);
                            PerfMeasure.Instance.End("CreateCommands InitByRepository");

                            try
                            {
                                // Dictionary.Add throws ArgumentException on a duplicate name; it
                                // is rethrown as CommandParsingException with the line number.
                                Commands.Add(commandName, command);
                            }
                            catch (ArgumentException ex)
                            {
                                throw new CommandParsingException(
                                    string.Format("Command {0} already added. Line: {1}. Info: {2}", 
                                    commandName, commandNode.LineNumber, ex.Message));
                            }
                            // Records whether the target module came from a parent scene.
                            command.IsGlobal = isRef;
                        }
                        else
                        {
                            throw new XMLParserException("Couldn't add command " + commandName + " in line " + commandNode.LineNumber);
                        }
                    }
                    else
                    {
                        // A missing local module fails the load. A missing "{=" module instead
                        // registers a CommandInvalid on the scene's GameObject under the same
                        // name, so lookups by that name still find an entry.
                        if (!isRef)
                        {
                            throw new ModuleNotFoundException("Couldn't find Module " + moduleName + " for command " + commandName + " in line " + commandNode.LineNumber);
                        }

                        var invalidCommand = Scene.GameObject.AddComponent<CommandInvalid>();
                        invalidCommand.ReferingScene = Scene;
                        Commands.Add(commandName, invalidCommand);
                    }
                }

                PerfMeasure.Instance.Start("CreateCommands commandFunctions");
                // Runs after every command is in the dictionary, so each CommandFunction is handed
                // this repository with commands declared later in the XML already present.
                var commandFunctions = Commands.Where(p => p.Value is CommandFunction).Select(e => e.Value).ToList();
                commandFunctions.ForEach(x => (x as CommandFunction).SetCommands(this));
                PerfMeasure.Instance.End("CreateCommands commandFunctions");
            }
        }

        /// <summary>
        /// Tries to find a module by name in the parent scene
        /// </summary>
        /// <param name="parentScene"></param>
        /// <param name="moduleName"></param>
        /// <returns>null or module</returns>
        private GameObject FindModuleInParentScene(IScene parentScene, string moduleName)
        {
            // Walks up the Parent chain from the given scene. At each scene that implements
            // ISceneElementsProvider it looks for a module with exactly this name, and the nearest
            // match wins. Scenes without the interface are skipped, but their parents are still
            // searched.
            if (parentScene == null)
                return null;

            PerfMeasure.Instance.Start("FindModuleInParentScene");

            var sceneElementsProvider = parentScene as ISceneElementsProvider;
            if (sceneElementsProvider != null)
            {
                var module = sceneElementsProvider.Modules.Find(x => x.name == moduleName);
                if (module != null)
                    return module;
            }

            var parentOfScene = parentScene.Parent;
            if (parentOfScene != null)
            {
                PerfMeasure.Instance.End("FindModuleInParentScene");
                return this.FindModuleInParentScene(parentOfScene, moduleName);
            }

            return null;
        }

        /// <summary>
        /// Searches up the whole scene tree for the command
        /// </summary>
        /// <param name="parentScene">The scene to start the search from</param>
        /// <param name="commandName">Execution ref in trigger</param>
        /// <returns>The found name and command, or a pair without a command if not found</returns>
        private KeyValuePair<string, Command> FindCommandInParentScene(IScene parentScene, string commandName)
        {
            // Same upward walk for commands. FirstOrDefault yields a pair with a null Key on a
            // miss, which is what the check below detects. Callers compare the returned Key with
            // the requested name, so the empty-string pair and the default pair both count as not
            // found for any non-empty name.
            if (parentScene == null)
            {
                Debug.Log("no parent scene");
                return new KeyValuePair<string, Command>(string.Empty, null);
            }

            var sceneElementsProvider = parentScene as ISceneElementsProvider;
            if (sceneElementsProvider != null)
            {
                var selectedCommand = sceneElementsProvider.Commands.FirstOrDefault(x => x.Key == commandName);
                if (selectedCommand.Key != null)
                    return selectedCommand;
            }

            var parentOfScene = parentScene.Parent;
            if (parentOfScene != null)
                return this.FindCommandInParentScene(parentOfScene, commandName);

            return new KeyValuePair<string, Command>();
        }

        /// <summary>
        /// Each Trigger child gives its kind in the type attribute and its command name in its
        /// text. The type decides which further attributes are required.
        /// </summary>
        private void CreateSequences(XMLNode node)
        {
            XMLNodeList nodeList;
            nodeList = node.GetNodeList("Scene>0>Sequence>0>Trigger");

            if (nodeList != null)
            {
                foreach (XMLNode sequenceNode in nodeList)
                {
                    string triggerType = sequenceNode.GetValue("@type");
                    // Convert.ToBoolean gives false for a null value and throws FormatException
                    // for text other than true or false.
                    bool reset = Convert.ToBoolean(sequenceNode.GetValue("@reset"));
                    string cmd = sequenceNode.GetValue("_text");

                    // A missing or empty command text fails before the type is examined.
                    if (cmd == null || cmd == string.Empty)
                    {
                        throw new TriggerParsingException("Command missing in Trigger of type: " + triggerType + " in line " + sequenceNode.LineNumber);
                    }

                    if (triggerType == "keyframe")
                    {
                        //Create Keyframe
                        float time = Convert.ToSingle(sequenceNode.GetValue("@time"), System.Globalization.CultureInfo.InvariantCulture);
                        CommandTriggers.Add(new Keyframe(GetCommand(cmd, sequenceNode.LineNumber), time, reset));

                    }
                    else if (triggerType == "commandEnd")
                    {
                        string commandName = sequenceNode.GetValue("@command");

                        // GetCommand throws CommandNotFoundException for an unknown local or "{="
                        // name, so the command attribute must name an existing command.
                        if (GetCommand(commandName, sequenceNode.LineNumber) == null)
                            break;

                        if (commandName == null || cmd == string.Empty)
                            throw new TriggerParsingException("CommandName missing in Trigger-Attribute 'command' for commandEnd in line " + sequenceNode.LineNumber);

                        bool commandOfOtherScene = commandName.StartsWith("{=");
                        // A "{=" command attribute names a command in a parent scene; the trigger
                        // is added to that command's scene through AddSequenceTrigger and not kept
                        // in this list.
                        if (commandOfOtherScene)
                        {
                            var commandInfo = FindCommandInParentScene(Scene.Parent, commandName.Substring(2));

                            if (commandInfo.Key == commandName.Substring(2))
                                commandInfo.Value.ReferingScene.AddSequenceTrigger(
                                    new CommandEnd(GetCommand(cmd, sequenceNode.LineNumber), commandName, reset));
                        }
                        else
                            CommandTriggers.Add(new CommandEnd(GetCommand(cmd, sequenceNode.LineNumber), commandName, reset));

                    }
                    else if (triggerType == "commandStart")
                    {
                        // Unlike commandEnd, a "{=" command name is not redirected, and the
                        // trigger stays in this scene's list.
                        string commandName = sequenceNode.GetValue("@command");

                        if (GetCommand(commandName, sequenceNode.LineNumber) == null)
                            break;

                        if (commandName == null || cmd == string.Empty)
                            throw new TriggerParsingException("CommandName missing in Trigger-Attribute 'command' for commandStart in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new CommandStart(GetCommand(cmd, sequenceNode.LineNumber), commandName, reset));

                    }
                    else if (triggerType == "communicationEvent")
                    {
                        string eventMessage = sequenceNode.GetValue("@value");

                        // Value-based triggers such as communicationEvent, uiClick and
                        // virtualKeyboardEvent reject both null and empty values.
                        if ((eventMessage == null) || (eventMessage == string.Empty))
                            throw new TriggerParsingException("Value missing in Trigger-Attribute 'value' for communicationEvent in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new OnCommunicationEvent(GetCommand(cmd, sequenceNode.LineNumber), eventMessage, reset));

                    }
                    else if (triggerType == "moduleEvent")
                    {
                        string moduleName = sequenceNode.GetValue("@module");

                        if ((moduleName == null) || (moduleName == string.Empty))
                            throw new TriggerParsingException("ModuleName missing in Trigger-Attribute 'module' for moduleEvent in line " + sequenceNode.LineNumber);

                        // GetModule searches only this scene's Modules, so the module must be
                        // declared in this scene.
                        if (GetModule(moduleName) == null)
                            throw new ModuleNotFoundException("Module " + moduleName + " not found. Couldnt create Trigger in line " + sequenceNode.LineNumber);
                        //no break needed if exception is thrown

                        CommandTriggers.Add(new CommandModule(GetCommand(cmd, sequenceNode.LineNumber), moduleName, reset));
                    }
                    else if (triggerType == "onError")
                    {
                        string commandName = sequenceNode.GetValue("@command");

                        if (GetCommand(commandName, sequenceNode.LineNumber) == null)
                            break;

                        if ((commandName == null) || (commandName == string.Empty))
                            throw new TriggerParsingException("CommandName missing in Trigger-Attribute 'command' for onError in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new OnError(GetCommand(cmd, sequenceNode.LineNumber), commandName, reset));

                    }
                    else if (triggerType == "uiClick")
                    {
                        string elementID = sequenceNode.GetValue("@value");

                        if ((elementID == null) || (elementID == string.Empty))
                            throw new TriggerParsingException("ModuleName missing in Trigger-Attribute 'value' for uiClick in line " +
                                                   sequenceNode.LineNumber);

                        // Check for global module
                        if (GetModule(elementID) == null)
                            throw new ModuleNotFoundException("Module " + elementID +
                                                   " not found. Couldnt create Trigger in line " +
                                                   sequenceNode.LineNumber);
                        //no break needed if exception is thrown

                        CommandTriggers.Add(new OnUIClick(GetCommand(cmd, sequenceNode.LineNumber), elementID, reset));
                    }
                    else if (triggerType == "PlayerCommunication")
                    {
                        string status = sequenceNode.GetValue("@status");

                        if ((status == null) || (status == string.Empty))
                            throw new TriggerParsingException("CommunicationStatus missing in Trigger-Attribute 'status' for PlayerCommunication in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new OnPlayerCommunication(GetCommand(cmd, sequenceNode.LineNumber), status, reset));
                    }
                    else if (triggerType == "periodic")
                    {
                        // Interval is parsed with the invariant culture. Periodic and keyEvent
                        // triggers ignore the reset attribute and always pass true.
                        float periodicTime = Convert.ToSingle(sequenceNode.GetValue("@interval"), System.Globalization.CultureInfo.InvariantCulture);

                        CommandTriggers.Add(new PeriodicTrigger(GetCommand(cmd, sequenceNode.LineNumber), periodicTime, true));

                    }
                    else if (triggerType == "keyEvent")
                    {
                        string key = sequenceNode.GetValue("@value");

                        // Only null is rejected here; an empty value passes through.
                        if (key == null)
                            throw new TriggerParsingException("Value missing in Trigger-Attribute 'value' for KeyboardTrigger in line " + sequenceNode.LineNumber);

                        // uppercase key, so that string to key conversion works correctly
                        CommandTriggers.Add(new KeyEvent(GetCommand(cmd, sequenceNode.LineNumber), key.ToUpper(), true));
                    }
                    else if (triggerType == "anyInput")
                    {
                        CommandTriggers.Add(new AnyInputEvent(GetCommand(cmd, sequenceNode.LineNumber), reset));
                    }
                    else if (triggerType == "onVariableChange")
                    {
                        string variableName = sequenceNode.GetValue("@variablename");

                        if ((variableName == null) || (variableName == string.Empty))
                            throw new TriggerParsingException("VariableName missing in Trigger-Attribute 'variableName' for onVariableChange in line " + sequenceNode.LineNumber);
                     
                        CommandTriggers.Add(new OnVariableChange(GetCommand(cmd, sequenceNode.LineNumber), variableName, reset));
                    }
                    else if (triggerType == "uiFlow")
                    {
                        // Both module and key are required, but unlike moduleEvent the module name
                        // is not checked against Modules here.
                        string moduleName = sequenceNode.GetValue("@module");
                        string key = sequenceNode.GetValue("@key");

                        if ((moduleName == null) || (moduleName == string.Empty))
                            throw new TriggerParsingException("ModuleName missing in Trigger-Attribute 'module' for uiFlow in line " + sequenceNode.LineNumber);

                        if ((key == null) || (key == string.Empty))
                            throw new TriggerParsingException("Key missing in Trigger-Attribute 'key' for uiFlow in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new UIFlowTrigger(GetCommand(cmd, sequenceNode.LineNumber), moduleName, key, reset));
                    }
                    else if (triggerType == "virtualKeyboardEvent")
                    {
                        string eventMessage = sequenceNode.GetValue("@value");

                        if ((eventMessage == null) || (eventMessage == string.Empty))
                            throw new TriggerParsingException("EventMessage missing in Trigger-Attribute 'value' for virtualKeyboardEvent in line " + sequenceNode.LineNumber);

                        CommandTriggers.Add(new VirtualKeyboardTrigger(GetCommand(cmd, sequenceNode.LineNumber), eventMessage, reset));
                    }
                    else
                    {
                        // Any other type, including a missing one, fails the load. Matching is
                        // case-sensitive, so "Keyframe" is unknown.
                        throw new UnknownTriggerExcption("Unknown trigger type " + triggerType + " in line " + sequenceNode.LineNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the command for the given name
        /// </summary>
        /// <param name="commandName">Name of the desired Command element</param>
        public Command GetCommand(string commandName, int lineNumber)
        {
            // Names starting with "{=" lose those two characters and are searched from
            // Scene.Parent upward; other names are looked up only in this scene's Commands. Either
            // way an unknown name throws CommandNotFoundException. For example "{=Start" looks up
            // "Start" in the parent scenes. commandName must not be null.
            bool isRef = commandName.StartsWith("{=");

            if (isRef)
            {
                var commandInfo = this.FindCommandInParentScene(Scene.Parent, commandName.Substring(2));
                if (commandInfo.Key == commandName.Substring(2))
                    return commandInfo.Value;
                else
                {
                    throw new CommandNotFoundException("Global Command " + commandName + " not found. Couldn't create Trigger in line " + lineNumber);
                }
            }
            else
            {
                if (Commands.ContainsKey(commandName))
                    return Commands[commandName];
                else
                {
                    throw new CommandNotFoundException("Command " + commandName + " not found. Couldn't create Trigger in line " + lineNumber);
                }
            }
        }

        private string GetUrlByName(string sceneName)
        {
            var externalPath = ConfigManager.Instance.GetExternalPath();

            // A slash is added only when the external path lacks a trailing / or \. For example
            // "Data" and "Intro" give "Data/Intro/Intro.xml", which PathGenerator then completes.
            if (!externalPath.EndsWith("/") && !externalPath.EndsWith("\\"))
                externalPath += "/";

            var url = externalPath + sceneName + "/" + sceneName + ".xml";
            url = PathGenerator.Instance.GetPathComplete(url);
            return url;
        }

        public void SendReloadedModuleNames()
        {
            // Publishes the current Modules list through the EventAggregator.
            EventAggregator.Instance.Publish(new OnReloadedModuleMessage(Modules));
        }
    }
}
