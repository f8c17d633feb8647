/*
 * Parses a purchase outcome from comma-separated text into Result. The first six fields give
 * product id, quantity, source, source data, result code and category. When the code is Eligible,
 * the remaining fields are read as groups of three integers, and each group becomes a ProductItem.
 */
using System;
using UnityEngine;

namespace Server
{
    public class ProductPurchaseResultMessage : BaseMessage
    {
        public readonly ProductPurchaseResult Result = new ProductPurchaseResult();

        public ProductPurchaseResultMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = this.BytesToString(data, 1).Split(new char[] { ',' });

                // ProductId, Quantity and SourceData use TryParse and fall back to 0 on a
                // non-numeric field. Source, Code and Category use Parse and throw instead.
                Int32.TryParse(parts[0], out Result.ProductId);
                Int32.TryParse(parts[1], out Result.Quantity);
                int source = Int32.Parse(parts[2]);
                Result.Source = (ProductPurchaseResult.ResultSource)source;
                int.TryParse(parts[3], out Result.SourceData);
                int code = Int32.Parse(parts[4]);
                Result.Code = (ProductPurchaseResult.ResultCode)code;
                int category = Int32.Parse(parts[5]);
                Result.Category = (ProductPurchaseResult.ResultCategory)category;

                // Item triples begin at index 6, so 12 fields give two items, from fields 6-8 and
                // 9-11. A trailing partial triple overruns the array and throws.
                if (Result.Code == ProductPurchaseResult.ResultCode.Eligible)
                {
                    // fill with product items
                    for (var i = 6; i < parts.Length; i += 3)
                    {
                        // The three integers of each triple are passed to ProductItem in the order
                        // they were sent.
                        Result.Items.Add( new ProductItem( Int32.Parse( parts[i] ), 
                                                            Int32.Parse( parts[i+1] ), 
                                                            Int32.Parse( parts[i+2] ) ) );
                    }
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
