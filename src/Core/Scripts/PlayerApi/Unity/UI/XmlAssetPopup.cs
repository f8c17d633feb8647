using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using RSG;

/// A popup laid out by an XML data file (<UI> holding the assets): ShowPopup builds its assets, puts
/// the tag values in place of their {TAG} tokens, and shows it; a click on an asset with an event
/// raises OnXmlAssetAction with the event's action and data (close, navigateToUrl...).
public class XmlAssetPopup : XmlAssetLoader
{
    public event Action<string, string> OnXmlAssetAction = delegate { };

    public IPromise ShowPopup(string xmlPath, List<RSG.Tuple<string, string>> tagValues = null, Action onLoaded = null, Action<Exception> onFailed = null)
    {
        var shown = new Promise();
        gameObject.SetActive(true);
        GetText(xmlPath)
            .Then(text =>
            {
                var document = new XmlDocument();
                document.LoadXml(text);
                var serializer = new XmlSerializer(typeof(XmlAsset.AssetList), new XmlRootAttribute(document.DocumentElement.Name));
                Load((XmlAsset.AssetList)serializer.Deserialize(new XmlNodeReader(document)));
                if (tagValues != null)
                {
                    foreach (var tag in tagValues)
                    {
                        UpdateTextToken("{" + tag.Item1 + "}", tag.Item2);
                    }
                }
                ShowAllAssets();
                ScaleAndPositionElements(1f, true);
                if (onLoaded != null)
                {
                    onLoaded();
                }
                shown.Resolve();
            })
            .Catch(e =>
            {
                if (onFailed != null)
                {
                    onFailed(e);
                }
                shown.Reject(e);
            });
        return shown;
    }

    protected override void OnActivateAsset(XmlAsset.Asset asset, XmlAsset.Event assetEvent)
    {
        base.OnActivateAsset(asset, assetEvent);
        if (assetEvent != null)
        {
            OnXmlAssetAction(assetEvent.action, assetEvent.data);
        }
    }
}
