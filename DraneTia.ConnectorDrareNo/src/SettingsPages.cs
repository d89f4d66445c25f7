/*
 * Settings pages that show the connection summary, bound to the settings' Summary property, under
 * two buttons whose routed commands the page binds to Settings.Edit and Settings.SaveAs. The
 * constructor also names the target file in the settings, unless the subclass passes null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Base of the per-target settings views: the connection summary, "Save as" writes the
    /// connector configuration, "Settings" edits it in the designer's wizard.
    /// </summary>
    public class SettingsPage : WizardPageControl
    {
        public ConnectorDrareNoSettings Settings { get; set; }

        public SettingsPage(ConnectorDrareNoSettings settings, string target)
        {
            Settings = settings;
            // The settings are the DataContext, so the "Summary" binding below reads their Summary
            // property.
            DataContext = settings;
            var panel = new StackPanel { Margin = new Thickness(4) };
            var summary = new TextBlock { TextWrapping = TextWrapping.Wrap };
            summary.SetBinding(TextBlock.TextProperty, "Summary");
            panel.Children.Add(summary);
            panel.Children.Add(new Button { Content = LocalizeDictionary.GetString("Settings"), Command = Commands.LocationSettings.Command, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0) });
            panel.Children.Add(new Button { Content = LocalizeDictionary.GetString("SaveAs"), Command = Commands.LocationSaveAs.Command, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0) });
            Content = panel;
            // The buttons raise the routed commands and the page's bindings catch them as they
            // bubble up, so "Save as" calls SaveAs and "Settings" calls Edit on the current
            // Settings.
            CommandBindings.Add(new CommandBinding(Commands.LocationSaveAs.Command, (s, e) => Settings.SaveAs()));
            CommandBindings.Add(new CommandBinding(Commands.LocationSettings.Command, (s, e) => Settings.Edit()));
            // Example: SettingsEvvaTro sets Target and Name to "drareno.EvvaTro.dll" on creation,
            // replacing any target already stored; a null target leaves them as they are.
            if (Settings != null && target != null)
                Settings.Target = Settings.Name = target;
        }

        /// <summary>
        /// The page edits nothing directly, so there is nothing to check.
        /// </summary>
        public override bool Validate() => true;
    }

    public class SettingsSkyDrive : SettingsPage { public SettingsSkyDrive(ConnectorDrareNoSettings settings) : base(settings, "drareno.SkyDrive.dll") { } }
    public class SettingsTherefore : SettingsPage { public SettingsTherefore(ConnectorDrareNoSettings settings) : base(settings, "drareno.Therefore.dll") { } }
    public class SettingsSharePoint : SettingsPage { public SettingsSharePoint(ConnectorDrareNoSettings settings) : base(settings, "drareno.SharePoint.dll") { } }
    public class SettingsTorroVan : SettingsPage { public SettingsTorroVan(ConnectorDrareNoSettings settings) : base(settings, "drareno.TorroVan.dll") { } }
    public class SettingsEvvaTro : SettingsPage { public SettingsEvvaTro(ConnectorDrareNoSettings settings) : base(settings, "drareno.EvvaTro.dll") { } }
    public class SettingsIRISDocumentServer : SettingsPage { public SettingsIRISDocumentServer(ConnectorDrareNoSettings settings) : base(settings, "drareno.IRISDocumentServer.dll") { } }
    public class SettingsMFiles : SettingsPage { public SettingsMFiles(ConnectorDrareNoSettings settings) : base(settings, "drareno.MFiles.dll") { } }

    /// <summary>
    /// The general settings view of the connector (any target, or a cloud one): as a settings
    /// page that keeps the target the settings already name.
    /// </summary>
    public class ConnectorDrareNoControl : SettingsPage
    {
        /// <summary>
        /// A null target keeps Target and Name as the settings already hold them.
        /// </summary>
        public ConnectorDrareNoControl(ConnectorDrareNoSettings settings) : base(settings, null) { }
    }
}
