/*
 * Carries an item code, name, quantity and store as plain get/set properties with no checks.
 */
namespace WebPrinter
{
    public class WarehouseItems
    {
        private string _ItemCode;
        public string ItemCode { 
            get { return  _ItemCode; } 
            set { _ItemCode = value; } 
        }

        private string _Name;
        public string Name { 
            get { return  _Name; } 
            set { _Name = value; } 
        }

        /// <summary>
        /// Qty is a double, so it can hold fractional amounts, and it reads 0 until set.
        /// </summary>
        private double _Qty;
        public double Qty { 
            get { return  _Qty; } 
            set { _Qty = value; } 
        }

        private string _Store;
        public string Store { 
            get { return  _Store; } 
            set { _Store = value; } 
        }
    }
}
