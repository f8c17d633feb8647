/*
 * Catalog.Entry specialization of SimpleListController that adds no behavior of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CatalogListController : SimpleListController<Catalog.Entry>
{
}
