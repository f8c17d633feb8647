/*
 * Serializable map from a category type to the controller prefab that displays it.
 */
using System;

[Serializable]
public class ShopCategoryPrefabDictionary : SerializableDictionary <Shop.CategoryType, ShopCategoryController>
{
}
