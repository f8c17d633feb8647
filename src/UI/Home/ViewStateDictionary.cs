/*
 * Closes the generic dictionary over view and state types so it can carry [Serializable].
 */
using System;

[Serializable]
public class ViewStateDictionary : SerializableDictionary<BaseHomeSceneController.View, BaseHomeSceneController.ViewControllerState> {}
