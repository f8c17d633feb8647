using System;
using Client.Global;

[Serializable]
public class ViewStateDictionary : SerializableDictionary<BaseHomeSceneController.View, BaseHomeSceneController.ViewControllerState> {}
