/*
 * Holds static state shared by the add-in's event handlers and rewrites a field's recognized text
 * after an image region is read. The handlers check SPAPavailable before they use the SPAP
 * context. ReFormatField visits each node of the field. A node is handled only when its rules
 * select the R rule or its rules type is blank. For such a node it left-pads the node text with
 * zeros so the text lines up with the node value. It writes the text back only when it still
 * differs from the value.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Zendelor.AddIn;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.VDITypes.Interface;
using Zendelor.AddIn.LibDGraph2;
using Zendelor.AddIn.DRID;
using IRIS.X4D.SPAP;

using Zendelor.AddIn.ExchangeLocationEditorLib;
using Zendelor.AddIn.ExchangeLocationEditorLib.ELE;

internal sealed class XGlobals
{
    #region Members

    #endregion


    #region Eigenschaften   
    public static String VerifyAddInVersion { get; set; }
    public static SP_AP_6.VerifyAP_6 App { get; set; }
    /// <summary>
    /// Stays false when a client database exists but its client id is 0; the handlers then skip
    /// every SPAP call.
    /// </summary>
    public static bool SPAPavailable { get; set; }
    public static Context_AccPay SPAP { get; set; }






    #endregion

    #region Operations

    public static void ReFormatField(Zendelor.AddIn.Verify.Control FieldControl, Zendelor.AddIn.Verify.ERegionType RegionType, SP_AP_6.VerifyAP_6 VerifyApp, Context_AccPay u_SPAP)
    {
        // Text and other region types leave the field untouched.
        if (RegionType == Zendelor.AddIn.Verify.ERegionType.REGION_IMAGE)
        {
            foreach (DNode Node in FieldControl.DRIDField.Nodes)
            {

                // Looks up the character of RulesType at one-based position (comma index in
                // Rule_Data minus 2). For Rule_Data "ab,c" the comma is at 3, so character 1 must
                // be "R". The && keeps Mid from running when the comma sits at 1 or 2. The
                // non-short-circuit | still evaluates the blank-RulesType test.
                if ((Strings.InStr(Node.Attribute["Rule_Data"], ",", CompareMethod.Binary) > 2 && (Strings.Mid(Node.Attribute["RulesType"], checked(-2 + Strings.InStr(Node.Attribute["Rule_Data"], ",", CompareMethod.Binary)), 1) ?? "") == "R") | Strings.Trim((Node.Attribute["RulesType"] ?? "").ToString()).Length == 0)
                {
                    // nur Regex-Chars ersetzen, falls in diesem Feld die Regex Rule angezogen ist (der 2. Char in der 2. Spalte ist ein 'R' und nicht bloß Whitespaces in der 1. Spalte

                    string strValue = Node.Value;
                    string strText = Node.Text;

                    bool blnDecimalFlag = (strValue.IndexOf('.') >= 0 | strValue.IndexOf(',') >= 0);
                    // Val returns 0 for non-numeric text, so "0" is matched literally; "0.00"
                    // therefore counts as non-numeric.
                    bool blnValueIsNumeric = Conversion.Val(strValue) != 0.0 | string.Compare(strValue, "0") == 0;
                    bool blnIsNumericField = Node.Attribute["FieldType"] == "Number";

                    if (blnIsNumericField)
                    {
                        // Number-Fields
                        // sollte das Char nicht in strText gefunden werden, dann ist dem Feld kein nummerischer Datentyp zugeordnet

                        // bei Number-DataType, 1 oder 2 Decimals
                        if (strValue.Length == checked(strText.Length - 1))
                        {
                            strText = "0" + strText;
                        }
                        else if (strValue.Length == checked(strText.Length - 2))
                        {
                            strText = "00" + strText;
                        }
                    }
                    else if (blnValueIsNumeric)
                    {
                        // DateType, 1 oder 2 Decimals
                        blnIsNumericField = true;
                        // Inserts a zero before each of text characters 6 and 7, so "ABCDE12"
                        // becomes "ABCDE0102", unless those two characters read "19" or "20".
                        if (strValue.Length == 7 & Strings.Mid(strText, 6, 1) + Strings.Mid(strText, 7, 1) != "20" & Strings.Mid(strText, 6, 1) + Strings.Mid(strText, 7, 1) != "19")
                        {
                            strText = Strings.Left(strText, 5) + '0' + Conversions.ToString(Strings.Mid(strText, 6, 1)) + '0' + Conversions.ToString(Strings.Mid(strText, 7, 1));
                        }
                        else if (strValue.Length == 5 & Strings.Mid(strText, 4, 1) + Strings.Mid(strText, 5, 1) != "20" & Strings.Mid(strText, 4, 1) + Strings.Mid(strText, 5, 1) != "19")
                        {
                            strText = Strings.Left(strText, 3) + '0' + Conversions.ToString(Strings.Mid(strText, 4, 1)) + '0' + Conversions.ToString(Strings.Mid(strText, 5, 1));
                        }
                        else if ((strValue.Length == checked(strText.Length - 1)) | (strValue.Length == checked(strText.Length - 2) & (Strings.Mid(strValue, 6, 1) + Strings.Mid(strValue, 7, 1) == "19" | Strings.Mid(strValue, 6, 1) + Strings.Mid(strValue, 7, 1) == "20")))
                        {
                            strText = "0" + strText;
                        }
                        else if (strValue.Length == checked(strText.Length - 2) & Strings.Mid(strValue, 6, 1) + Strings.Mid(strValue, 7, 1) != "19" & Strings.Mid(strValue, 6, 1) + Strings.Mid(strValue, 7, 1) != "20")
                        {
                            strText = "00" + strText;
                        }
                        // Leerzeichen entfernen
                        // REGEX-Ausdrücke entfernen zur Vergleichsbetrachtung
                        if (blnDecimalFlag)
                        {
                            strValue = strValue.Replace(" ", "");
                            strValue = strValue.Replace(",", "");
                            strValue = strValue.Replace(".", "");
                        }
                    }
                    else
                    {
                        // ValueIsNot Numeric
                    }
                    if (strValue != strText)
                    {
                        Node.Text = strText;
                    }
                }
            }
        }
    }


    #endregion
}
