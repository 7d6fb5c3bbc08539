using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;



namespace AlmeTra
{
    public class Tools
    {
        /// <summary>
        /// Returns the DataTable PDO size, which is the size of the last entry in the PDO plus its offset.
        /// </summary>
        /// <param name="dt">The DataTable containing the PDO information</param>
        /// <returns>the DataTable PDO size</returns>
        public static int getPDOSize(DataTable dt)
        {
            // An empty table is the only case that yields 0.
            if (dt.Rows.Count == 0)
            {
                return 0;
            }
            else
            {
                int lastRow = dt.Rows.Count - 1;
                // Size and Offset must be stored as decimal integer text; int.Parse throws on
                // null-to-empty, hex or non-numeric values.
                int lastSize = int.Parse(dt.Rows[lastRow]["Size"].ToString());
                int lastOffset = int.Parse(dt.Rows[lastRow]["Offset"].ToString());
                // The block ends where the last row ends, so rows are assumed ordered by Offset
                // with the last one furthest out; e.g. Offset 6 and Size 2 give 8.
                int sum = lastSize + lastOffset;
                
                // Use 0x01 as a minimum length
                if (sum == 0)
                {
                    // A table whose last row has Size 0 and Offset 0 still reports a size of 1, so
                    // callers never get 0 unless the table is empty.
                    sum = 0x01;
                }
                return sum;
            }
        }
        /// <summary>
        /// Checks if a given device is in the list of supported devices
        /// </summary>
        /// <param name="vendorID">The vendor id of the device</param>
        /// <param name="productCode">The product code of the device</param>
        /// <returns>true if the device is supported</returns>
        public static bool checkSupport(UInt32 vendorID, UInt32 productCode)
        {
            // The lists are rebuilt on every call, so adding a product here takes effect
            // immediately.
            List<UInt32> listLenzr = new List<UInt32>();
            listLenzr.Add(0x044C2C52);
            listLenzr.Add(0x07613052);
            listLenzr.Add(0x0B493052);

            List<UInt32> listElmo = new List<UInt32>();
            listElmo.Add(0x10305070);

            List<UInt32> ListELAU = new List<UInt32>();
            ListELAU.Add(0x02200001);

            List<UInt32> listMoog = new List<UInt32>();
            listMoog.Add(0x515050D1);
            listMoog.Add(0x51105021);

            List<UInt32> listAppliedMotion = new List<UInt32>();
            listAppliedMotion.Add(0x6004);
            listAppliedMotion.Add(0x21322);
            listAppliedMotion.Add(0x21323);

            List<UInt32> listHilscher = new List<UInt32>();
            listHilscher.Add(0x35052);
            listHilscher.Add(0x35056);
            listHilscher.Add(0x35074);


            bool result = false;

            // A device is supported only when its vendor has a list here and that list holds its
            // product code; an unknown vendor is always false.
            switch (vendorID)
            {
                case 0x2:
                    result = listLenzr.Contains(productCode);
                    break;
                case 0x1DD:
                    result = listElmo.Contains(productCode);
                    break;
                case 0x539:
                    result = ListELAU.Contains(productCode);
                    break;
                case 0x66F:
                    result = listMoog.Contains(productCode);
                    break;
                case 0x77D:
                    result = listAppliedMotion.Contains(productCode);
                    break;
                case 0x13FE:
                    result = listHilscher.Contains(productCode);
                    break;
                default:
                    result = false;
                    break;
            }


            return result;
        }
    }
}
