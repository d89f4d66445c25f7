/*
 * Holds the installer's user-interface text for ten languages in one lazily created shared object.
 * The object is a dictionary from a two-letter language code to an inner dictionary from label to
 * text. The constructor fills every table through add, which creates a language's inner dictionary
 * on its first label and overwrites a repeated label. Other code sets Language, as Run does from
 * the current culture, and then calls Get with a label. Get picks the chosen table, falls back to
 * English when the code is null or has no table, and returns marker text instead of throwing when
 * the label is null or missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ImfForInvoices.BootstrapperApplication
{
    /// <summary>
    /// Localized strings for the bootstrapper user interface.
    /// </summary>
    public class Strings : Dictionary<string, Dictionary<string, string>>
    {
        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read, so the shared
        /// tables are built at that point and not before.
        /// </summary>
        private static Strings instance;

        /// <summary>
        /// Starts as a code that has a table, so Get reads the English text even if the Language
        /// setter is never called.
        /// </summary>
        private string language = "en";

        /// <summary>
        /// Singleton instance of Strings.
        /// </summary>
        public static Strings Instance
        {
            get
            {
                // Lazy creation: the first read builds the object, and later reads skip this
                // branch and get the same object back.
                if (Strings.instance == null)
                {
                    // The reference is stored only after the constructor has run all of its add
                    // calls, so the object held here already has every table filled.
                    Strings.instance = new Strings();
                }

                // Every caller gets the same object, so a Language set through one read of
                // Instance applies to every later Get made through Instance.
                return Strings.instance;
            }
        }

        /// <summary>
        /// Write-only: the value is stored as given, with no check, and only Get reads it. Run
        /// passes the current culture's TwoLetterISOLanguageName, so a de-DE system gives "de" and
        /// a pt-BR system gives "pt". A code with no table, such as "sv", is accepted here, and
        /// Get's fallback handles it.
        /// </summary>
        public string Language
        {
            set
            {
                // Null is accepted. Get treats a null language the same as an unknown one and
                // reads the English table.
                this.language = value;
            }
        }

        /// <summary>
        /// Add a string to the dictionary.
        /// </summary>
        /// <param name="language">The language of the string.</param>
        /// <param name="label">The label of the string.</param>
        /// <param name="value">Value of the string.</param>
        private void add(string language, string label, string value)
        {
            // Stays null when the language has no table yet, and that sends control into the
            // creation branch below.
            Dictionary<string, string> strings = null;
            // ContainsKey guards the indexer, which throws KeyNotFoundException for an absent key.
            // On the first add for "fr" this test is false and strings stays null.
            if (this.ContainsKey(language))
            {
                // The inner dictionary is a reference type, so labels stored through this variable
                // go into the table held under the language key.
                strings = this[language];
            }

            // Each language block in the constructor reaches this branch exactly once, on its
            // first line. Every later line of that block finds the table created here.
            if (null == strings)
            {
                strings = new Dictionary<string, string>();
                // The new table is registered before the label is stored. The assignment below
                // then writes into the same dictionary object that Get will read.
                this.Add(language, strings);
            }

            // The indexer setter inserts or overwrites. Adding the same language and label twice
            // keeps the later value and does not throw, unlike the Add call above.
            strings[label] = value;
        }

        /// <summary>
        /// Get a localized string.
        /// </summary>
        /// <param name="label">The label of the string.</param>
        /// <returns>Returns the value of the string in the current language.</returns>
        public string Get(string label)
        {
            // Copied to a local so that the fallback below affects only this lookup and leaves the
            // stored language unchanged.
            string lang = this.language;
            // The null test comes first and short-circuits, so ContainsKey never receives a null
            // key, which would throw ArgumentNullException. Keys are compared case-sensitively by
            // the default string comparer. For example, Language "sv" or "EN" both resolve to "en"
            // here, while "de" keeps the German table.
            if (null == lang || !this.ContainsKey(lang))
            {
                // This relies on the constructor having registered an "en" table. If that entry
                // were removed through the inherited public Dictionary members, the this[lang]
                // reads below would throw KeyNotFoundException.
                lang = "en";
            }

            // Checked after the language is resolved but before any label lookup, because the
            // inner ContainsKey would throw ArgumentNullException on a null label.
            if (null == label)
            {
                // Marker text is returned instead of an exception, so a bad label appears as
                // visible text wherever the result is displayed, rather than stopping the caller.
                return "<invalid label>";
            }

            // There is no per-label fallback: if the chosen language lacks a label, the English
            // table is not consulted. For example, Get("strFoo") with Language "fr" returns
            // <invalid label 'strFoo'> even if only English defined that label. All ten blocks
            // below register the same 31 labels, so with these tables this branch is reached only
            // by a label that none of them define.
            if (!this[lang].ContainsKey(label))
            {
                // The missing label is echoed inside the marker to show which key failed.
                // Formatting with CurrentCulture changes nothing for a plain string argument.
                return string.Format(CultureInfo.CurrentCulture, "<invalid label '{0}'>", label);
            }

            // Returned raw: placeholders such as {0} are not filled here, so callers must pass the
            // result to string.Format with the name to insert. Values with no placeholder, such as
            // strInstall, can be shown as they are.
            return this[lang][label];
        }

        /// <summary>
        /// The constructor is public, so new Strings() builds a separate object with its own tables
        /// and its own language, independent of Instance. Each construction makes 310 add calls:
        /// ten languages with 31 labels each.
        /// </summary>
        public Strings()
        {
            // English block, registered first. Every later block uses the same labels in the same
            // order. A label left out of one block makes Get return the invalid-label marker for
            // users of that language.
            this.add("en", "strActionCanceled", "Action canceled.");
            this.add("en", "strCanceling", "Canceling...");
            this.add("en", "strInstallationStateUnknown", "The installation state is unknown.");
            this.add("en", "strInstallComplete", "Installation complete.");
            this.add("en", "strInstalling", "Installing\u00A0{0}");
            this.add("en", "strInstallLicenseTerms", "You must agree the license term before you can install {0}.");
            this.add("en", "strInstallThankyou", "Thank you for installing {0}!");
            this.add("en", "strMessageInitialize", "Please wait while Windows configures {0}.");
            // \n is a literal line feed, so the second sentence starts on its own line wherever
            // line breaks in the text are honored.
            this.add("en", "strPleaseWaitWhileCanceling", "Please wait while setup cancels the installation.\nThis may take a few minutes...");
            this.add("en", "strPleaseWaitWhileInstalling", "Please wait while setup installs {0} on your computer.\nThis may take a few minutes...");
            this.add("en", "strPleaseWaitWhileRepairing", "Please wait while setup repairs {0} on your computer.\nThis may take a few minutes...");
            this.add("en", "strPleaseWaitWhileUninstalling", "Please wait while setup uninstalls {0} from your computer.\nThis may take a few minutes...");
            this.add("en", "strRepairComplete", "Repair complete.");
            this.add("en", "strRepairing", "Repairing {0}...");
            this.add("en", "strRepairThankyou", "Thank you for using {0}!");
            this.add("en", "strUninstallComplete", "Uninstall complete.");
            this.add("en", "strUninstalling", "Uninstalling {0}...");
            this.add("en", "strUninstallThankyou", "Thank you for using {0}!");
            // This value is a file name, not display text. It is chosen per language like any
            // other label, so a caller that uses it gets the name matching the resolved language.
            this.add("en", "strLicFile", "IRIS_EULA_US.rtf");
            this.add("en", "strInstall", "Install");
            this.add("en", "strCancel", "Cancel");
            this.add("en", "strClose", "Close");
            this.add("en", "strUninstall", "Uninstall");
            this.add("en", "strRepair", "Repair");
            // Every word separator here is a non-breaking space, so a wrapping text layout has no
            // break opportunity inside this title.
            this.add("en", "strMaintenanceTitle", "Select\u00A0whether\u00A0you\u00A0want\u00A0to\u00A0repair\u00A0or\u00A0remove\u00A0{0}.");
            this.add("en", "strMaintenanceSubTitle", "Select the operation you want to perform.");
            this.add("en", "strLicenseAgree", "I agree to the License terms and conditions.");
            // Uses the same non-breaking spacing as the maintenance title, so the whole question
            // forms one unbreakable run.
            this.add("en", "strConfirmQuit", "The\u00A0installation\u00A0is\u00A0not\u00A0yet\u00A0complete.\u00A0Are\u00A0you\u00A0sure\u00A0you\u00A0want\u00A0to\u00A0exit?");
            this.add("en", "strConfirmCancel", "Are you sure you want to cancel?");
            // This label has no {0}, and the product name is part of the literal. Passing it
            // through string.Format with an argument leaves it unchanged.
            this.add("en", "strInstallIps", "Please install VelvaNia File first!...");
            // Last English entry. Each following block ends with this same label, which completes
            // its 31 entries.
            this.add("en", "strIsInstalled", "{0} is already installed!");

            // French table: this add creates the "fr" inner dictionary. It is selected when the
            // culture's two-letter code is "fr", for example for fr-FR or fr-CA.
            this.add("fr", "strActionCanceled", "Action annulée.");
            this.add("fr", "strCanceling", "Annulation en cours...");
            this.add("fr", "strInstallationStateUnknown", "L'état d'installation est inconnu.");
            this.add("fr", "strInstallComplete", "Installation terminée.");
            this.add("fr", "strInstalling", "Installation\u00A0de\u00A0{0}");
            this.add("fr", "strInstallLicenseTerms", "Vous devez accepter les termes de la licence avant de pouvoir installer {0}.");
            this.add("fr", "strInstallThankyou", "Merci d'avoir installé {0}!");
            this.add("fr", "strMessageInitialize", "Veuillez patienter pendant que Windows configure {0}.");
            this.add("fr", "strPleaseWaitWhileCanceling", "Veuillez patienter pendant l'annulation de l'installation.\nCeci peut prendre quelques minutes...");
            this.add("fr", "strPleaseWaitWhileInstalling", "Veuillez patienter pendant l'installation de {0} sur votre ordinateur.\nCeci peut prendre quelques minutes...");
            this.add("fr", "strPleaseWaitWhileRepairing", "Veuillez patienter pendant la réparation de {0} sur votre ordinateur.\nCeci peut prendre quelques minutes...");
            this.add("fr", "strPleaseWaitWhileUninstalling", "Veuillez patienter pendent la désinstallation de {0} de votre ordinateur.\nCeci peut prendre quelques minutes...");
            this.add("fr", "strRepairComplete", "Réparation terminée.");
            this.add("fr", "strRepairing", "Réparation de {0} en cours...");
            this.add("fr", "strRepairThankyou", "Merci d'avoir utilisé {0}!");
            this.add("fr", "strUninstallComplete", "Désinstallation terminée.");
            this.add("fr", "strUninstalling", "Désinstallation de {0} en cours...");
            this.add("fr", "strUninstallThankyou", "Merci d'avoir utilisé {0}!");
            this.add("fr", "strLicFile", "IRIS_EULA_FR.rtf");
            this.add("fr", "strInstall", "Installer");
            this.add("fr", "strCancel", "Annuler");
            this.add("fr", "strClose", "Fermer");
            this.add("fr", "strUninstall", "Désinstaller");
            this.add("fr", "strRepair", "Réparer");
            this.add("fr", "strMaintenanceTitle", "Sélectionnez\u00A0si\u00A0vous\u00A0voulez\u00A0réparer\u00A0ou\u00A0désinstaller {0}.");
            this.add("fr", "strMaintenanceSubTitle", "Choisissez l'opération que vous voulez effectuer.");
            this.add("fr", "strLicenseAgree", "Je suis d'accord avec les termes et les conditions de la licence.");
            this.add("fr", "strConfirmQuit", "L'installation\u00A0n'est\u00A0pas\u00A0terminée.\u00A0Etes-vous\u00A0certain(e)\u00A0de\u00A0vouloir\u00A0quitter\u00A0l'application\u00A0?");
            this.add("fr", "strConfirmCancel", "Etes-vous certain de vouloir annuler?");
            this.add("fr", "strInstallIps", "Veuillez d'abord installer VelvaNia File !...");
            this.add("fr", "strIsInstalled", "{0} est déjà installé !");

            // German table, selected for "de", which de-DE, de-AT and de-CH all reduce to.
            this.add("de", "strActionCanceled", "Aktion abgebrochen.");
            this.add("de", "strCanceling", "Vorgang wird abgebrochen ...");
            this.add("de", "strInstallationStateUnknown", "Die Installation Status unbekannt.");
            this.add("de", "strInstallComplete", "Installation abgeschlossen.");
            this.add("de", "strInstalling", "{0} wird installiert...");
            this.add("de", "strInstallLicenseTerms", "Sie müssen die Lizenzlaufzeit vereinbaren, bevor Sie {0} installieren.");
            this.add("de", "strInstallThankyou", "Danke, dass Sie sich für {0} for Invoices entschieden haben!");
            this.add("de", "strMessageInitialize", "Bitte warten Sie, während {0} konfiguriert wird.");
            this.add("de", "strPleaseWaitWhileCanceling", "Bitte warten Sie, während Setup die Installation abbricht.\nDies kann einige Minuten dauern ...");
            this.add("de", "strPleaseWaitWhileInstalling", "Warten Sie, während {0} vom Setup-Assistenten installiert wird.\nDies kann einige Minuten dauern ...");
            this.add("de", "strPleaseWaitWhileRepairing", "Warten Sie, während {0} vom Setup-Assistenten repariert wird.\nDies kann einige Minuten dauern ...");
            this.add("de", "strPleaseWaitWhileUninstalling", "Warten Sie, während {0} vom Setup-Assistenten entfernt wird.\nDies kann einige Minuten dauern ...");
            this.add("de", "strRepairComplete", "Reparatur abgeschlossen.");
            this.add("de", "strRepairing", "{0} wird repariert");
            this.add("de", "strRepairThankyou", "Wir danken für {0}!");
            this.add("de", "strUninstallComplete", "Das Entfernen wurde erfolgreich abgeschlossen.");
            this.add("de", "strUninstalling", "{0} wird entfernt");
            this.add("de", "strUninstallThankyou", "Wir danken für {0}!");
            this.add("de", "strLicFile", "IRIS_EULA_DE.rtf");
            this.add("de", "strInstall", "Installieren");
            this.add("de", "strCancel", "Abbrechen");
            this.add("de", "strClose", "Schließen");
            this.add("de", "strUninstall", "Deinstallieren");
            this.add("de", "strRepair", "Reparieren");
            this.add("de", "strMaintenanceTitle", "Wählen Sie aus, ob Sie {0} reparieren oder entfernen möchten.");
            this.add("de", "strMaintenanceSubTitle", "Wählen Sie den gewünschten Vorgang aus.");
            this.add("de", "strLicenseAgree", "Ich stimme den Bedingungen der Lizenzvereinbarung zu.");
            this.add("de", "strConfirmQuit", "Die Installation ist noch nicht abgeschlossen.\u00A0Möchten Sie die Installation wirklich beenden?");
            this.add("de", "strConfirmCancel", "Möchten Sie den Vorgang wirklich abbrechen?");
            this.add("de", "strInstallIps", "Bitte installieren Sie den VelvaNia File zuerst! ...");
            this.add("de", "strIsInstalled", "{0} ist bereits installiert !");

            // Dutch table, selected for "nl". Like every block, it begins by creating its inner
            // dictionary through add.
            this.add("nl", "strActionCanceled", "Actie geannuleerd.");
            this.add("nl", "strCanceling", "Annuleren...");
            this.add("nl", "strInstallationStateUnknown", "De status van de installatie is onbekend.");
            this.add("nl", "strInstallComplete", "Installatie voltooid.");
            this.add("nl", "strInstalling", "Bezig met installeren van {0}");
            this.add("nl", "strInstallLicenseTerms", "U moet de licentie term eens zijn voordat je {0} kunt installeren.");
            this.add("nl", "strInstallThankyou", "Dank u voor het installeren van {0}!");
            this.add("nl", "strMessageInitialize", "{0} wordt nu geconfigureerd. Een ogenblik geduld.");
            this.add("nl", "strPleaseWaitWhileCanceling", "Geduld aub setup annuleert de installatie.\nDit kan enkele minuten duren...");
            this.add("nl", "strPleaseWaitWhileInstalling", "{0} wordt nu geconfigureerd. Een ogenblik geduld.\nDit kan enkele minuten duren...");
            this.add("nl", "strPleaseWaitWhileRepairing", "De installatie van {0} wordt hersteld. Een ogenblik geduld.\nDit kan enkele minuten duren...");
            this.add("nl", "strPleaseWaitWhileUninstalling", "De installatie van {0} wordt hersteld. Een ogenblik geduld.\nDit kan enkele minuten duren...");
            this.add("nl", "strRepairComplete", "Reparatie compleet.");
            this.add("nl", "strRepairing", "{0} herstellen");
            this.add("nl", "strRepairThankyou", "Dank u voor het gebruiken van {0}!");
            this.add("nl", "strUninstallComplete", "Het verwijderen is voltooid.");
            this.add("nl", "strUninstalling", "{0} verwijderen");
            this.add("nl", "strUninstallThankyou", "Dank u voor het gebruiken van {0}!");
            this.add("nl", "strLicFile", "IRIS_EULA_NL.rtf");
            this.add("nl", "strInstall", "Installeren");
            this.add("nl", "strCancel", "Annuleren");
            this.add("nl", "strClose", "Sluiten");
            this.add("nl", "strUninstall", "Installatie ongedaan maken");
            this.add("nl", "strRepair", "Herstellen");
            this.add("nl", "strMaintenanceTitle", "Selecteer of u {0} wilt herstellen of verwijderen.");
            this.add("nl", "strMaintenanceSubTitle", "Selecteer de bewerking die u wilt uitvoeren.");
            this.add("nl", "strLicenseAgree", "Ik ga akkoord met de voorwaarden in de overeenkomst");
            this.add("nl", "strConfirmQuit", "De installatie is nog niet voltooid.\u00A0Weet u zeker dat u wilt afsluiten?");
            this.add("nl", "strConfirmCancel", "Weet u zeker dat u de installatie wilt annuleren?");
            this.add("nl", "strInstallIps", "Installeer VelvaNia File voor het eerst ! ...");
            this.add("nl", "strIsInstalled", "{0} is al geïnstalleerd !");

            // Spanish table, selected for "es". Every Spanish culture, such as es-ES or es-MX,
            // reduces to this code and shares these strings.
            this.add("es", "strActionCanceled", "Acción cancelada.");
            this.add("es", "strCanceling", "Cancelando...");
            this.add("es", "strInstallationStateUnknown", "El estado de la instalación es desconocida.");
            this.add("es", "strInstallComplete", "Instalación completada.");
            this.add("es", "strInstalling", "Instalando {0}");
            this.add("es", "strInstallLicenseTerms", "Usted debe aceptar el plazo de la licencia para poder instalar {0}.");
            this.add("es", "strInstallThankyou", "Gracias por instalar {0}!");
            this.add("es", "strMessageInitialize", "Espere mientras Windows configura {0}.");
            this.add("es", "strPleaseWaitWhileCanceling", "Por favor espere mientras configuración cancela la instalación.\nEsto puede tomar unos minutos ...");
            this.add("es", "strPleaseWaitWhileInstalling", "Espere mientras el Asistente para la instalación instala {0}.\nEsto puede tomar unos minutos ...");
            this.add("es", "strPleaseWaitWhileRepairing", "Espere mientras el Asistente para la instalación repara {0}.\nEsto puede tomar unos minutos ...");
            this.add("es", "strPleaseWaitWhileUninstalling", "Espere mientras el Asistente para la instalación quita {0}.\nEsto puede tomar unos minutos ...");
            this.add("es", "strRepairComplete", "Reparación completa.");
            this.add("es", "strRepairing", "Reparando {0}");
            this.add("es", "strRepairThankyou", "Gracias por usar {0}!");
            this.add("es", "strUninstallComplete", "La eliminación se completó correctamente.");
            this.add("es", "strUninstalling", "Quitando {0}");
            this.add("es", "strUninstallThankyou", "Gracias por usar {0}!");
            this.add("es", "strLicFile", "IRIS_EULA_ES.rtf");
            this.add("es", "strInstall", "Instalar");
            this.add("es", "strCancel", "Cancelar");
            this.add("es", "strClose", "Cerrar");
            this.add("es", "strUninstall", "Desinstalar");
            this.add("es", "strRepair", "Reparar");
            this.add("es", "strMaintenanceTitle", "Seleccione si desea reparar o quitar {0}.");
            this.add("es", "strMaintenanceSubTitle", "Seleccione la operación que desea realizar.");
            this.add("es", "strLicenseAgree", "Acepto los términos del Contrato de licencia.");
            this.add("es", "strConfirmQuit", "La instalación todavía no ha terminado.\u00A0¿Está seguro de que desea salir?");
            this.add("es", "strConfirmCancel", "¿Está seguro de que desea cancelar?");
            this.add("es", "strInstallIps", "Por favor, instale VelvaNia File primero ! ...");
            this.add("es", "strIsInstalled", "{0} ya está instalado !");

            // Italian table, selected for "it". It follows the same 31-label order as the English
            // block.
            this.add("it", "strActionCanceled", "Azione annullata.");
            this.add("it", "strCanceling", "Annullamento in corso...");
            this.add("it", "strInstallationStateUnknown", "Lo stato di installazione è sconosciuto.");
            this.add("it", "strInstallComplete", "Installazione completata.");
            this.add("it", "strInstalling", "Installazione di {0} in corso");
            this.add("it", "strInstallLicenseTerms", "È necessario accettare il termine della licenza prima di poter installare {0}.");
            this.add("it", "strInstallThankyou", "Grazie per avere installato {0}!");
            this.add("it", "strMessageInitialize", "Attendere. È in corso la configurazione di {0}.");
            this.add("it", "strPleaseWaitWhileCanceling", "Per favore attendi impostazione annulla l'installazione.\nL'operazione potrebbe richiedere alcuni minuti ...");
            this.add("it", "strPleaseWaitWhileInstalling", "Attendere. È in corso l'installazione di {0}.\nL'operazione potrebbe richiedere alcuni minuti ...");
            this.add("it", "strPleaseWaitWhileRepairing", "Attendere. È in corso la riparazione di {0}.\nL'operazione potrebbe richiedere alcuni minuti ...");
            this.add("it", "strPleaseWaitWhileUninstalling", "Attendere. È in corso la rimozione di {0}.\nL'operazione potrebbe richiedere alcuni minuti ...");
            this.add("it", "strRepairComplete", "Riparazione completa.");
            this.add("it", "strRepairing", "Riparazione di {0}");
            this.add("it", "strRepairThankyou", "Grazie per aver scelto {0}!");
            this.add("it", "strUninstallComplete", "Rimozione completata.");
            this.add("it", "strUninstalling", "Rimozione di {0}");
            this.add("it", "strUninstallThankyou", "Grazie per aver scelto {0}!");
            this.add("it", "strLicFile", "IRIS_EULA_IT.rtf");
            this.add("it", "strInstall", "Installa");
            this.add("it", "strCancel", "Annulla");
            this.add("it", "strClose", "Chiudi");
            this.add("it", "strUninstall", "Disinstalla");
            this.add("it", "strRepair", "Ripara");
            this.add("it", "strMaintenanceTitle", "Selezionare se si desidera ripristinare o rimuovere {0}.");
            this.add("it", "strMaintenanceSubTitle", "Selezionare l'operazione che si desidera eseguire.");
            this.add("it", "strLicenseAgree", "Accetto i termini del Contratto di Licenza.");
            this.add("it", "strConfirmQuit", "L'installazione non è ancora completata.\u00A0Si è sicuri di voler uscire?");
            this.add("it", "strConfirmCancel", "Annullare?");
            this.add("it", "strInstallIps", "Si prega di installare VelvaNia File in primo luogo! ...");
            this.add("it", "strIsInstalled", "{0} è già installato !");

            // Hungarian table, selected for "hu". Its strLicFile value below uses a three-letter
            // suffix, which has no effect on lookup because only the label key is matched.
            this.add("hu", "strActionCanceled", "Művelet megszakítva.");
            this.add("hu", "strCanceling", "Megszakítás...");
            this.add("hu", "strInstallationStateUnknown", "A telepítés állapota nem ismert.");
            this.add("hu", "strInstallComplete", "Telepítés kész.");
            this.add("hu", "strInstalling", "{0} telepítése");
            this.add("hu", "strInstallLicenseTerms", "El kell fogadnod a licenc távú telepítése előtt {0}.");
            this.add("hu", "strInstallThankyou", "Köszönjük, hogy telepítette {0}!");
            this.add("hu", "strMessageInitialize", "Kis türelmet, a Windows a(z) {0} konfigurálását végzi.");
            this.add("hu", "strPleaseWaitWhileCanceling", "Kérem, várjon amíg a telepítő törli a telepítést.\nEz eltarthat néhány percig ...");
            this.add("hu", "strPleaseWaitWhileInstalling", "Várjon, amíg a telepítővarázsló telepíti a(z) {0} terméket.\nEz eltarthat néhány percig ...");
            this.add("hu", "strPleaseWaitWhileRepairing", "Várjon, amíg a telepítővarázsló kijavítja a(z) {0} terméket.\nEz eltarthat néhány percig ...");
            this.add("hu", "strPleaseWaitWhileUninstalling", "Várjon, amíg a telepítővarázsló eltávolítja a(z) {0} terméket.\nEz eltarthat néhány percig ...");
            this.add("hu", "strRepairComplete", "Javítás befejeződött.");
            this.add("hu", "strRepairing", "A(z) {0} kijavítása");
            this.add("hu", "strRepairThankyou", "Köszönjük, hogy igénybe {0}!");
            this.add("hu", "strUninstallComplete", "Az eltávolítás sikeresen befejeződött.");
            this.add("hu", "strUninstalling", "A(z) {0} eltávolítása");
            this.add("hu", "strUninstallThankyou", "Köszönjük, hogy igénybe {0}!");
            this.add("hu", "strLicFile", "IRIS_EULA_HUN.rtf");
            this.add("hu", "strInstall", "Telepítés");
            this.add("hu", "strCancel", "Mégse");
            this.add("hu", "strClose", "Bezárás");
            this.add("hu", "strUninstall", "Eltávolítás");
            this.add("hu", "strRepair", "Javítás");
            this.add("hu", "strMaintenanceTitle", "Válassza ki, hogy javítani vagy eltávolítani kívánja-e a(z) {0} terméket.");
            this.add("hu", "strMaintenanceSubTitle", "Válasszon a rendelkezésre álló lehetőségek közül.");
            this.add("hu", "strLicenseAgree", "Elfogadom a licencszerződés feltételeit.");
            this.add("hu", "strConfirmQuit", "A telepítés még nem ért véget.\u00A0Biztosan ki kíván lépni?");
            this.add("hu", "strConfirmCancel", "Biztosan megszakítja a telepítést?");
            this.add("hu", "strInstallIps", "Kérjük telepítse VelvaNia File első! ...");
            this.add("hu", "strIsInstalled", "{0} már telepítve van !");

            // Japanese table, selected for "ja". The text includes full-width punctuation, which
            // is stored and returned unchanged like any other characters.
            this.add("ja", "strActionCanceled", "アクションがキャンセルされました。");
            this.add("ja", "strCanceling", "キャンセルしています...");
            this.add("ja", "strInstallationStateUnknown", "インストール状態が不明です。");
            this.add("ja", "strInstallComplete", "インストールが完了しました。");
            this.add("ja", "strInstalling", "{0} をインストールしています。");
            this.add("ja", "strInstallLicenseTerms", "{0} をインストールするには、利用規約に同意しなければいけません。");
            this.add("ja", "strInstallThankyou", "{0} をインストールしていただき、ありがとうございます!");
            this.add("ja", "strMessageInitialize", "Windowsが {0} を設定している間お待ちください。");
            this.add("ja", "strPleaseWaitWhileCanceling", "セットアップがインストールをキャンセルしている間お待ちください。\nこれには数分かかる場合があります...");
            this.add("ja", "strPleaseWaitWhileInstalling", "セットアップが{0}をコンピュータにインストールしている間お待ちください。\nこれには数分かかる場合があります...");
            this.add("ja", "strPleaseWaitWhileRepairing", "セットアップがコンピュータの{0}を修復している間お待ちください。\nこれには数分かかる場合があります...");
            this.add("ja", "strPleaseWaitWhileUninstalling", "セットアップがコンピュータから{0}をアンインストールしている間お待ちください。\nこれには数分かかる場合があります...");
            this.add("ja", "strRepairComplete", "修復が完了しました。");
            this.add("ja", "strRepairing", "{0} を修復しています...");
            this.add("ja", "strRepairThankyou", "{0} をご利用いただきありがとうございます!");
            this.add("ja", "strUninstallComplete", "アンインストールが完了しました。");
            this.add("ja", "strUninstalling", "{0} をアンインストールしています...");
            this.add("ja", "strUninstallThankyou", "{0} をご利用いただきありがとうございました!");
            // Holds the same file name as the English strLicFile entry, so "en" and "ja" resolve
            // to the same file.
            this.add("ja", "strLicFile", "IRIS_EULA_US.rtf");
            this.add("ja", "strInstall", "インストール");
            this.add("ja", "strCancel", "キャンセル");
            this.add("ja", "strClose", "閉じる");
            this.add("ja", "strUninstall", "アンインストール");
            this.add("ja", "strRepair", "修復");
            this.add("ja", "strMaintenanceTitle", "{0} を修復またはアンインストールを選択してください。");
            this.add("ja", "strMaintenanceSubTitle", "実行したい操作を選択してください。");
            this.add("ja", "strLicenseAgree", "利用規約と条件に同意します。");
            this.add("ja", "strConfirmQuit", "インストールが完了していません。終了しますか？");
            this.add("ja", "strConfirmCancel", "キャンセルしますか？");
            this.add("ja", "strInstallIps", "VelvaNia File を先にインストールしてください!");
            this.add("ja", "strIsInstalled", "{0} はすでにインストールされています!");

            // Portuguese table. TwoLetterISOLanguageName is "pt" for both pt-BR and pt-PT, so both
            // cultures share these strings.
            this.add("pt", "strActionCanceled", "Ação cancelada.");
            this.add("pt", "strCanceling", "Cancelando...");
            this.add("pt", "strInstallationStateUnknown", "O estado da instalação é desconhecido.");
            this.add("pt", "strInstallComplete", "Instalação concluída.");
            this.add("pt", "strInstalling", "Instalando o\u00A0{0}");
            this.add("pt", "strInstallLicenseTerms", "Antes de instalar o {0}, você deve aceitar o termo de licença.");
            this.add("pt", "strInstallThankyou", "Obrigado por instalar o\u00A0{0}!");
            this.add("pt", "strMessageInitialize", "Aguarde enquanto o Windows\u00A0configura o\u00A0{0}.");
            this.add("pt", "strPleaseWaitWhileCanceling", "Aguarde enquanto o programa de instalação cancela a instalação.\nIsso pode levar alguns minutos...");
            this.add("pt", "strPleaseWaitWhileInstalling", "Aguarde enquanto o programa de instalação instala o\u00A0{0}\u00A0no seu computador.\nIsso pode levar alguns minutos...");
            this.add("pt", "strPleaseWaitWhileRepairing", "Aguarde enquanto o programa de instalação repara o\u00A0{0}\u00A0no seu computador.\nIsso pode levar alguns minutos...");
            this.add("pt", "strPleaseWaitWhileUninstalling", "Aguarde enquanto o programa de instalação desinstala o\u00A0{0}\u00A0do seu computador.\nIsso pode levar alguns minutos...");
            this.add("pt", "strRepairComplete", "Reparo concluído.");
            this.add("pt", "strRepairing", "Reparando o\u00A0{0}...");
            this.add("pt", "strRepairThankyou", "Obrigado por usar o\u00A0{0}!");
            this.add("pt", "strUninstallComplete", "Desinstalação concluída.");
            this.add("pt", "strUninstalling", "Desinstalando o\u00A0{0}...");
            this.add("pt", "strUninstallThankyou", "Obrigado por usar o\u00A0{0}!");
            // The file name for the single "pt" table. A caller cannot get a different name for
            // pt-BR and pt-PT through Get.
            this.add("pt", "strLicFile", "IRIS_EULA_BRZ.rtf");
            this.add("pt", "strInstall", "Instalar");
            this.add("pt", "strCancel", "Cancelar");
            this.add("pt", "strClose", "Fechar");
            this.add("pt", "strUninstall", "Desinstalar");
            this.add("pt", "strRepair", "Reparar");
            this.add("pt", "strMaintenanceTitle", "Selecione se você deseja reparar ou remover o {0}.");
            this.add("pt", "strMaintenanceSubTitle", "Selecione a operação que você deseja realizar.");
            this.add("pt", "strLicenseAgree", "Aceito os termos e condições da licença.");
            this.add("pt", "strConfirmQuit", "A instalação ainda não está concluída.\u00A0Tem certeza de que deseja sair?");
            this.add("pt", "strConfirmCancel", "Tem certeza de que deseja cancelar?");
            this.add("pt", "strInstallIps", "Primeiro instale o VelvaNia File!...");
            this.add("pt", "strIsInstalled", "O {0}\u00A0já está instalado!");

            // Czech table, selected for "cs". This is the last language registered, and its first
            // add creates the tenth inner dictionary.
            this.add("cs", "strActionCanceled", "Akce byla zrušena.");
            this.add("cs", "strCanceling", "Probíhá rušení...");
            this.add("cs", "strInstallationStateUnknown", "Stav instalace je neznámý.");
            this.add("cs", "strInstallComplete", "Instalace je dokončena.");
            this.add("cs", "strInstalling", "Probíhá instalace produktu {0}");
            this.add("cs", "strInstallLicenseTerms", "Před instalací produktu {0} je nutné odsouhlasit licenční podmínky.");
            this.add("cs", "strInstallThankyou", "Děkujeme za instalaci produktu\u00A0{0}!");
            this.add("cs", "strMessageInitialize", "Vyčkejte, než systém Windows konfiguruje produkt {0}.");
            this.add("cs", "strPleaseWaitWhileCanceling", "Vyčkejte, než instalační program zruší instalaci.\nTo může trvat několik minut...");
            this.add("cs", "strPleaseWaitWhileInstalling", "Vyčkejte, než instalační program instaluje produkt {0} do počítače.\nTo může trvat několik minut...");
            this.add("cs", "strPleaseWaitWhileRepairing", "Vyčkejte, než instalační program opraví produkt {0} v počítači.\nTo může trvat několik minut...");
            this.add("cs", "strPleaseWaitWhileUninstalling", "Vyčkejte, než instalační program odinstaluje produkt {0} z počítače.\nTo může trvat několik minut...");
            this.add("cs", "strRepairComplete", "Oprava byla dokončena.");
            this.add("cs", "strRepairing", "Probíhá oprava produktu {0}...");
            this.add("cs", "strRepairThankyou", "Děkujeme za používání produktu\u00A0{0}!");
            this.add("cs", "strUninstallComplete", "Odinstalace byla dokončena.");
            this.add("cs", "strUninstalling", "Probíhá odinstalace produktu\u00A0{0}...");
            this.add("cs", "strUninstallThankyou", "Děkujeme za používání produktu\u00A0{0}!");
            this.add("cs", "strLicFile", "IRIS_EULA_CZ.rtf");
            this.add("cs", "strInstall", "Instalovat");
            this.add("cs", "strCancel", "Storno");
            this.add("cs", "strClose", "Zavřít");
            this.add("cs", "strUninstall", "Odinstalovat");
            this.add("cs", "strRepair", "Opravit");
            this.add("cs", "strMaintenanceTitle", "Vyberte, zda chcete opravit nebo odebrat produkt {0}.");
            this.add("cs", "strMaintenanceSubTitle", "Vyberte požadovanou operaci.");
            this.add("cs", "strLicenseAgree", "Souhlasím s Licenčními podmínkami.");
            this.add("cs", "strConfirmQuit", "Instalace dosud není dokončena.\u00A0Opravdu ji chcete ukončit?");
            this.add("cs", "strConfirmCancel", "Opravdu ji chcete zrušit?");
            this.add("cs", "strInstallIps", "Nejprve nainstalujte VelvaNia File!...");
            // Last of the 310 entries. Once it runs, the object is complete and Get can answer for
            // any of the ten codes or fall back to English for any other.
            this.add("cs", "strIsInstalled", "Produkt {0}\u00A0je již nainstalován!");
        }
    }
}
