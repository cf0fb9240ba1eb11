/*
 * Describes one line item of a receipt, with price, price type and count fixed at construction,
 * and builds sample lists of such items. Each call to GetTempProductList bumps a shared static
 * counter and appends it to every product name, so lists from successive calls can be told apart.
 */
using System.Collections.Generic;
using CommonCustomControlLib.WPFControls.Common;

namespace CommonCustomControlLib.WPFControls.ReceiptControls.Model
{

    public class Product : BaseModel
    {
        public double PricePerOne { get; private set; }
        public string PriceType { get; private set; }
        public int Count { get; private set; }

        public Product(string name, double pricePerOne, string priceType, int count)
        {
            Name = name;
            PricePerOne = pricePerOne;
            PriceType = priceType;
            Count = count;
        }

        /// <summary>
        /// Shared by all calls and never reset, so numbering keeps rising for the life of the
        /// process.
        /// </summary>
        private static int tempProductCount = 0;




        /// <summary>
        /// Returns eleven new products on each call. With the counter at 3 after the increment,
        /// names read "Goat Cheese03", "Onions03" and so on, and from the hundredth call on the D2
        /// padding yields three digits, as in "Onions100".
        /// </summary>
        public static List<Product> GetTempProductList()
        {
            List<Product> productList = new List<Product>();
            // Incremented before any name is built, so the first call uses 01, not 00.
            tempProductCount++;
            productList.Add(new Product("Goat Cheese" + string.Format("{0:D2}", tempProductCount)                       , 2.69, "A", 1));                       
            productList.Add(new Product("Onions" + string.Format("{0:D2}", tempProductCount)                            , 0.79, "A", 1));                            
            productList.Add(new Product("White Grapes Punnet" + string.Format("{0:D2}", tempProductCount)               , 1.99, "A", 1));               
            productList.Add(new Product("Onions Red 750g" + string.Format("{0:D2}", tempProductCount)                   , 0.69, "A", 1));                   
            productList.Add(new Product("Large Pat Herbs" + string.Format("{0:D2}", tempProductCount)                   , 1.49, "A", 1));                   
            productList.Add(new Product("Peppers red, loose" + string.Format("{0:D2}", tempProductCount)                , 0.79, "A", 2));                
            productList.Add(new Product("Passata" + string.Format("{0:D2}", tempProductCount)                           , 0.59, "A", 2));                           
            productList.Add(new Product("Barratt's Black Ja" + string.Format("{0:D2}", tempProductCount)                , 0.89, "C", 1));                
            productList.Add(new Product("Cream Soap" + string.Format("{0:D2}", tempProductCount)                        , 0.95, "C", 1));                        
            productList.Add(new Product("Cotton Buds" + string.Format("{0:D2}", tempProductCount)                       , 0.39, "C", 1));                       
            productList.Add(new Product("Household Gloves" + string.Format("{0:D2}", tempProductCount)                  , 0.99, "C", 1));                  

            return productList;
        }
    }
}
