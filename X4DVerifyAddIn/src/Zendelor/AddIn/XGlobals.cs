using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.CodeDom.Compiler;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using IRIS.X4D.SPAP;

namespace Zendelor.AddIn
{
	public class XGlobals
	{
	public static string VerifyAddInVersion;

	public static bool SPAPavailable = false;
		public static Context_AccPay SPAP = null;
		public  static Zendelor.AddIn.DCore.Controller App = null;

        #region Methods

        /// <summary>
        /// Removes every occurrence of each character in Dust from the field text with a
        /// case-sensitive binary match; an empty Dust leaves the text unchanged.
        /// </summary>
        public static void CleanValue(Zendelor.AddIn.DRID.Field Field, string Dust)
        {
            String tString;
            tString = Field.Value.Text;
            foreach (var c in Dust)
            {
                tString = Strings.Replace(tString, Conversions.ToString(c), "", 1, -1, CompareMethod.Binary);
            }
            Field.Value.Text = tString;
        }

        [CLSCompliant(false)]
        public static void ReFormatField(Zendelor.AddIn.DRID.Field Field, ERegionType ERegionType, Controller App, IRIS.X4D.SPAP.Context_AccPay SPAP)
        {
            string tString;
            // Fix For Format of Quantity Error As On 14/06/2011 6.21.58 PM
            if (Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "PosQuantity", false) == 0)
            {
                Field.Value.Text = FormatQuantity(Field.Value.Text);
            }
            else if ((Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "InvoiceNumber", false) == 0) | 
                (Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "OrderNumber", false) == 0) |
                (Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "PosOrderNumber", false) == 0))
            {
                Field.Value.Text = Strings.Replace(Field.Value.Text, " ", "", 1, -1, CompareMethod.Binary);
            }
            else if (Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "CreditorTaxId", false) == 0)
            {
                // Unlike the sales tax IDs, hyphens and slashes are kept in this ID.
                CleanValue(Field, "& \'°|+;:*#()[]\"<>,.");
            }
            else if ((Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "CreditorSalesTaxId", false) == 0) | 
                (Operators.CompareString(((Zendelor.AddIn.DRID.Region)Field).Name, "OwnSalesTaxId", false) == 0))
            {
                CleanValue(Field, "& /\'°|-+;:*#()[]\"<>,.");
            }
            // bei Beträgen auch OCR-Sonderzeichen löschen
            if (ERegionType == ERegionType.ERT_EndValue)
            {
                // For Search Key Number Format issue -start
                CleanValue(Field, "& /\'°|-+;:*#()[]\"<>");  //6.12.2010
                tString = Field.Value.Text;
                // A trailing point with no comma and no other point is taken as a bare decimal
                // mark, so "12." becomes "12.00"; "1.5." is left alone because InStr finds the
                // first point.
                if (Operators.CompareString(Strings.Right(tString, 1), ".", false) == 0 & Strings.InStr(tString, ",", CompareMethod.Binary) == 0 & Strings.InStr(tString, ".", CompareMethod.Binary) == Strings.Len(tString))
                {
                    tString = tString + "00";
                }
                Field.Value.Text = tString;
            }
            // Negative Beträge haben ein Minus-Symbol mit angehängt irrtümlich.
            // Das entfernt er hier nun. 
            // Wenn ein Minus hinten ist, dieses löschen
            // Und hoffentlich ist zu erwarten, dass vor der Zahl kein Minus zu erwarten ist
            if (Strings.InStr(Strings.UCase(((Zendelor.AddIn.DRID.Region)Field).Name), "AMOUNT", CompareMethod.Binary) > 0 | Strings.InStr(Strings.UCase(((Zendelor.AddIn.DRID.Region)Field).Name), "EXTRACHARGES", CompareMethod.Binary) > 0 | Strings.InStr(Strings.UCase(((Zendelor.AddIn.DRID.Region)Field).Name), "VALUEOFGOODS", CompareMethod.Binary) > 0)
            {
                // For Data Fix for Undesirable Charater - 20/08/11 - Start
                // Vorher Leerzeichen im Betragsfeld entfernen
                // Weil (1) aus "10 27" einen leeren Wert macht und das ist nicht erwünscht.
                // (2) Wenn Ziffern getrennt erkannt werden.
                Field.Value.Text = Strings.Replace(Field.Value.Text, " ", "", 1, -1, CompareMethod.Binary);
                // Only one trailing minus is dropped; the sign is removed, not moved to the front,
                // so the amount loses its negative sign.
                if (Operators.CompareString(Strings.Right(Field.Value.Text, 1), "-", false) == 0) Field.Value.Text = Strings.Left(Field.Value.Text, Strings.Len(Field.Value.Text) - 1);
                // Wenn es vorne kein Integer ist, aber Integer dahinter vermutet wird, den OCR-Fehler löschen...
                if (Strings.Len(Field.Value.Text) > 0 && !Versioned.IsNumeric(Strings.Left(Field.Value.Text, 1)) & Versioned.IsNumeric(Strings.Right(Field.Value.Text, (Strings.Len(Field.Value.Text) - 1)))) Field.Value.Text = Strings.Right(Field.Value.Text, (Strings.Len(Field.Value.Text) - 1));
            }
            // For Date Issue - Start
            if ((Operators.CompareString(App.Component.ToVerify().CurrentRegion.Name, "PaymentTarget1Days", false) == 0) | 
                (Operators.CompareString(App.Component.ToVerify().CurrentRegion.Name, "PaymentTarget2Days", false) == 0) | 
                (Operators.CompareString(App.Component.ToVerify().CurrentRegion.Name, "PaymentTargetNetDays", false) == 0))
            {
                // Wenn überhaupt was im Feld ist, dann hinten runterschneiden, bis der Punkt kommt
                if (Strings.InStr(Field.Value.Text, ".", CompareMethod.Binary) > 1) Field.Value.Text = Strings.Left(Field.Value.Text, Strings.InStr(Field.Value.Text, ".", CompareMethod.Binary) - 1);// For Data Fix for Undesirable Charater - 20/08/11 - End
            }
            // Now do some more formatting according to your format table and the region type
            // PO DocType Hack - Start - Moved in AccPay
            if (Operators.CompareString(App.Component.ToVerify().CurrentRegion.Name, "DocumentType", false) == 0)
            {
                // need to change the DocType if we are dealing with a Order
                 SPAP.Verify_Reformat_CheckDocType(Field);
            }
            // PO DocType Hack - End - Moved in AccPay
            Field.Value.Text = App.Utilities.FormatField(ERegionType, Field.Value.Text, (Zendelor.AddIn.DCore.EFormatFieldFlag)0, null);
        }

        public static string FormatQuantity(string outvalue)
        {
            // Quantity with ",1234" may not manipulated
            if (Strings.InStr(outvalue, ".", CompareMethod.Binary) > 0 & Strings.InStr(outvalue, ",", CompareMethod.Binary) > 0)
            {
                outvalue = Strings.Replace(outvalue, ".", "", 1, -1, CompareMethod.Binary); // 1.000,0000 results in 1000
            }
            // Exactly one point left means no comma was present; more than one point is left
            // untouched here.
            if (Strings.Len(outvalue) - Strings.Len(Strings.Replace(outvalue, ".", "", 1, -1, CompareMethod.Binary)) == 1)
            {
                // Exist ".xxx" in Quantity -> thousands separator, otherwise write a ","
                if (Operators.CompareString(Strings.Left(Strings.Right(outvalue, 4), 1), ".", false) == 0)
                {
                    outvalue = Strings.Replace(outvalue, ".", "", 1, -1, CompareMethod.Binary);
                }
                else
                {
                    outvalue = Strings.Replace(outvalue, ".", ",", 1, -1, CompareMethod.Binary);
                }
            }
            // Remove Final Zeros ",000" in Quantity
            if (Strings.InStr(outvalue, ",", CompareMethod.Binary) > 0)
            {
                // Runs only when a comma exists, so integer quantities like "100" keep their
                // zeros; "2,500" becomes "2,5" and "3,000" becomes "3".
                while (Operators.CompareString(Strings.Right(outvalue, 1), "0", false) == 0)
                {
                    outvalue = Strings.Left(outvalue, Strings.Len(outvalue) - 1);
                }
                if (Operators.CompareString(Strings.Right(outvalue, 1), ",", false) == 0) outvalue = Strings.Left(outvalue, Strings.Len(outvalue) - 1);
            }

            return outvalue;
        }




        #endregion
        
    }
}
