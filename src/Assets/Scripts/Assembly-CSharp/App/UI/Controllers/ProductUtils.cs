/*
 * Looks up localized names for a product item under ITEM_{Type}_{Id} and
 * GUI_PRODUCT_TYPE_NAME_{Type}; when no localization service exists, both return "[Product Item
 * {Id}]".
 */
using UnityEngine;


public static class ProductUtils
{
  public static string GetProductItemName(ProductItem product) {
	  if (GlobalServiceLocator.LocalizationService != null)
		return GlobalServiceLocator.LocalizationService.GetLocalizedString(string.Format("ITEM_{0}_{1}", product.Type, product.Id));
	
	return string.Format("[Product Item {0}]", product.Id);
  }

  public static string GetProductItemTypeName(ProductItem product) {
	  if (GlobalServiceLocator.LocalizationService != null)
		return GlobalServiceLocator.LocalizationService.GetLocalizedString(
			string.Format("GUI_PRODUCT_TYPE_NAME_{0}", product.Type));
	  return string.Format("[Product Item {0}]", product.Id);
  }
}
