/*
 * Exposes the diagnostic module's UI texts as static read-only properties, each of which passes
 * one fixed key to TranslationResource._ and returns what it gives. Nothing is stored, so every
 * read makes the call again. The key, not the property name, decides which entry is asked for.
 * Keys are grouped by prefix into title., label., tooltip., text. and menu. entries, and several
 * property names differ from their keys. The class has no access modifier, so it is internal to
 * its assembly.
 */
namespace Aura.Diagnostic.Resources
{
    using Aura.Core.Models;
    
    /// <summary>
    ///    A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    class Strings : TranslationResource
    {
        /// <summary>
        /// In the title. group, Automatic, Petrol, Gas, Mode, ChangeMode, OSC, Diagnostic and
        /// Oscillograph each use their lower-cased name as the key.
        /// </summary>
        public static string Automatic
        {
            get { return TranslationResource._("title.automatic"); }
        }

        public static string Petrol
        {
            get { return TranslationResource._("title.petrol"); }
        }

        /// <summary>
        /// Gas asks for title.gas, while Gasms and GasInjectors use label.gasms and
        /// tooltip.gasinjectors, so pick a property by its key group rather than by name.
        /// </summary>
        public static string Gas
        {
            get { return TranslationResource._("title.gas"); }
        }

        public static string Mode
        {
            get { return TranslationResource._("title.mode"); }
        }

        public static string ChangeMode
        {
            get { return TranslationResource._("title.changemode"); }
        }

        /// <summary>
        /// OSC and Oscillograph use separate keys, title.osc and title.oscillograph, so they can
        /// show different text.
        /// </summary>
        public static string OSC
        {
            get { return TranslationResource._("title.osc"); }
        }

        public static string Diagnostic
        {
            get { return TranslationResource._("title.diagnostic"); }
        }

       public static string Oscillograph
        {
            get { return TranslationResource._("title.oscillograph"); }
        }

        /// <summary>
        /// The label. keys start here. Detect asks for label.detect, which is not the
        /// tooltip.detecttiming key behind DetectTiming.
        /// </summary>
        public static string Fuelms
        {
            get { return TranslationResource._("label.fuelms"); }
        }

        public static string Detect
        {
            get { return TranslationResource._("label.detect"); }
        }

        public static string Gasms
        {
            get { return TranslationResource._("label.gasms"); }
        }

        /// <summary>
        /// Sensor labels mostly use label. plus the lower-cased property name, as in
        /// label.voltagesensor, label.lambdasensor and label.rpmsensor.
        /// </summary>
        public static string VoltageSensor
        {
            get { return TranslationResource._("label.voltagesensor"); }
        }

        public static string LambdaSensor
        {
            get{ return TranslationResource._("label.lambdasensor"); }
        }

        /// <summary>
        /// ReductorPresSensor breaks that pattern: it asks for label.vaporizerpessure, the same key
        /// as VapPresSensor, while its neighbour ReductorTempSensor uses label.reductortempsensor.
        /// </summary>
        public static string ReductorPresSensor
        {
            get { return TranslationResource._("label.vaporizerpessure"); }
        } 

        public static string CollectorPresSensor
        {
            get { return TranslationResource._("label.collectorpressensor"); }
        }
       
        public static string ReductorTempSensor
        {
            get { return TranslationResource._("label.reductortempsensor");}
        }

        public static string GasTempSensor
        {
            get { return TranslationResource._("label.gastempsensor"); }
        }

        /// <summary>
        /// There are eight numbered fuel sensor labels, keyed label.fuel1sensor through
        /// label.fuel8sensor, and the number in each name matches the number in its key.
        /// </summary>
        public static string Fuel1Sensor
        {
            get { return TranslationResource._("label.fuel1sensor"); }
        }

        public static string Fuel2Sensor
        {
            get { return TranslationResource._("label.fuel2sensor"); }
        }

        public static string Fuel3Sensor
        {
            get { return TranslationResource._("label.fuel3sensor"); }
        }

        public static string Fuel4Sensor
        {
            get { return TranslationResource._("label.fuel4sensor"); }
        }

        public static string Fuel5Sensor
        {
            get { return TranslationResource._("label.fuel5sensor"); }
        }

        public static string Fuel6Sensor
        {
            get { return TranslationResource._("label.fuel6sensor"); }
        }

        public static string Fuel7Sensor
        {
            get { return TranslationResource._("label.fuel7sensor"); }
        }

        public static string Fuel8Sensor
        {
            get { return TranslationResource._("label.fuel8sensor"); }
        }

        /// <summary>
        /// The eight gas sensor labels mirror the fuel set, keyed label.gas1sensor through
        /// label.gas8sensor.
        /// </summary>
        public static string Gas1Sensor
        {
            get { return TranslationResource._("label.gas1sensor"); }
        }

        public static string Gas2Sensor
        {
            get { return TranslationResource._("label.gas2sensor"); }
        }

        public static string Gas3Sensor
        {
            get { return TranslationResource._("label.gas3sensor"); }
        }

        public static string Gas4Sensor
        {
            get { return TranslationResource._("label.gas4sensor"); }
        }

        public static string Gas5Sensor
        {
            get { return TranslationResource._("label.gas5sensor"); }
        }

        public static string Gas6Sensor
        {
            get { return TranslationResource._("label.gas6sensor"); }
        }

        public static string Gas7Sensor
        {
            get { return TranslationResource._("label.gas7sensor"); }
        }

        public static string Gas8Sensor
        {
            get { return TranslationResource._("label.gas8sensor"); }
        }
        
        /// <summary>
        /// The action labels Delete, Save, Start, Stop, Clear, Import and Export are each keyed
        /// label. plus the lower-cased name.
        /// </summary>
        public static string Delete
        {
            get { return TranslationResource._("label.delete"); }
        }

        public static string Save
        {
            get { return TranslationResource._("label.save"); }
        }

        public static string Start
        {
            get { return TranslationResource._("label.start"); }
        }

        public static string Stop
        {
            get { return TranslationResource._("label.stop"); }
        }

        public static string Clear
        {
            get { return TranslationResource._("label.clear");  }
        }
        
        public static string Import
        {
            get { return TranslationResource._("label.import"); }
        }

        public static string Export
        {
            get { return TranslationResource._("label.export"); }
        }
        
        public static string RPMSensor
        {
            get { return TranslationResource._("label.rpmsensor");}
        }

        /// <summary>
        /// The tooltip. keys start here, with tooltip.fuelinjectors and tooltip.gasinjectors.
        /// </summary>
        public static string FuelInjectors
        {
            get { return TranslationResource._("tooltip.fuelinjectors"); }
        }

        public static string GasInjectors
        {
            get { return TranslationResource._("tooltip.gasinjectors"); }
        }

        /// <summary>
        /// DiagnosticTooltip asks for tooltip.diagnostic, distinct from the title.diagnostic key
        /// behind Diagnostic.
        /// </summary>
        public static string DiagnosticTooltip
        {
            get { return TranslationResource._("tooltip.diagnostic"); }
        }

        public static string InjectorTiming
        {
            get { return TranslationResource._("tooltip.injectortiming"); }
        }

        /// <summary>
        /// SwitchInjector and SwitchInjectors differ in word order as well as number:
        /// tooltip.injectorswitch versus tooltip.injectorsswitch.
        /// </summary>
        public static string SwitchInjector
        {
            get { return TranslationResource._("tooltip.injectorswitch"); }
        }

        public static string SwitchInjectors
        {
            get { return TranslationResource._("tooltip.injectorsswitch"); }
        }

        public static string SwitchMode
        {
            get { return TranslationResource._("tooltip.switchmode");}
        }

        public static string ViewGraphTooltip
        {
            get { return TranslationResource._("tooltip.viewgraph"); }
        }

        public static string GraphResolution
        {
            get { return TranslationResource._("tooltip.graphresolution"); }
        }

        /// <summary>
        /// ExistingDiagnosticLogs asks for tooltip.diagnosticlogs. The import, export, save and
        /// delete log tooltips each use tooltip. plus their action and diagnosticlog.
        /// </summary>
        public static string ExistingDiagnosticLogs
        {
            get { return TranslationResource._("tooltip.diagnosticlogs"); }
        }

        public static string ImportDiagnosticLog
        {
            get { return TranslationResource._("tooltip.importdiagnosticlog"); }
        }

        public static string ExportDiagnosticLog
        {
            get { return TranslationResource._("tooltip.exportdiagnosticlog"); }
        }

        public static string SaveDiagnosticLog
        {
            get { return TranslationResource._("tooltip.savediagnosticlog"); }
        }
        public static string DeleteDiagnosticLog
        {
            get { return TranslationResource._("tooltip.deletediagnosticlog"); }
        }

        public static string DetectTiming
        {
            get { return TranslationResource._("tooltip.detecttiming"); }
        }
       
        /// <summary>
        /// The text. message keys start here. The Unable... properties shorten their keys, so
        /// UnableToSwitchMode asks for text.unableswitchmode and UnableStartLog for
        /// text.unablestartlog.
        /// </summary>
        public static string SwitchingMode
        {
            get { return TranslationResource._("text.switchingmode");}
        }

        public static string UnableToSwitchMode
        {
            get { return TranslationResource._("text.unableswitchmode");}
        }

        public static string UnableToSwitchInjector
        {
            get  { return TranslationResource._("text.unableswitchinjector");}
        }

        public static string ValueWarning
        {
            get { return TranslationResource._("text.valuewarning"); }
        }

        public static string UnableToDeleteLog
        {
            get { return TranslationResource._("text.unabledeletelog"); }
        }

        public static string UnableToSaveLog
        {
            get { return TranslationResource._("text.unablesavelog"); }
        }
        public static string EnterLogTitle
        {
            get { return TranslationResource._("text.enterlogtitle"); }
        }

        public static string UnableToImportLog
        {
            get { return TranslationResource._("text.unableimportlog"); }
        }

        public static string UnableToLoadLog
        {
            get { return TranslationResource._("text.unableloadlog"); }
        }
         
        public static string UnableStartLog
        {
            get { return TranslationResource._("text.unablestartlog"); }
        }

        /// <summary>
        /// SwitchingInjectors, although plural, asks for the singular key text.switchinginjector.
        /// </summary>
        public static string SwitchingInjectors
        {
            get { return TranslationResource._("text.switchinginjector"); }
        }

        /// <summary>
        /// ImportingData and ExportingData use their own keys, text.importingdata and
        /// text.exportingdata, separate from the Import and Export labels.
        /// </summary>
        public static string ImportingData
        {
            get { return TranslationResource._("text.importingdata"); }
        }

        public static string ExportingData
        {
            get { return TranslationResource._("text.exportingdata"); }
        }

        /// <summary>
        /// This uses the same key as ReductorPresSensor, so both properties read a single entry.
        /// </summary>
        public static string VapPresSensor
        {
            get { return TranslationResource._("label.vaporizerpessure"); }
        }
                
        /// <summary>
        /// The digit stays in the key, text.unable2gasdueerror.
        /// </summary>
        public static string Unable2GasDueError
        {
            get { return TranslationResource._("text.unable2gasdueerror"); }
        }

        /// <summary>
        /// ErrorCode and InfoAboutDevice go back to the title. group.
        /// </summary>
        public static string ErrorCode
        {
            get { return TranslationResource._("title.errorcode"); }
        }

        public static string InfoAboutDevice
        {
            get { return TranslationResource._("title.infoaboutdevice"); }
        }

        /// <summary>
        /// GasavgTooltip and FuelavgTooltip use tooltip.gasavg and tooltip.fuelavg, matching the
        /// gasavg and fuelavg parameter keys that the converters check.
        /// </summary>
        public static string GasavgTooltip
        {
            get { return TranslationResource._("tooltip.gasavg"); }
        }
        
        public static string FuelavgTooltip
        {
            get { return TranslationResource._("tooltip.fuelavg"); }
        }

        /// <summary>
        /// DiffPressTooltip keeps the word tooltip inside its key, tooltip.diffpresstooltip, unlike
        /// the other tooltip properties.
        /// </summary>
        public static string DiffPressTooltip
        {
            get { return TranslationResource._("tooltip.diffpresstooltip"); }
        }

        public static string InjectorControlTooltip
        {
            get { return TranslationResource._("tooltip.injectorcontrol"); }
        }

        public static string CorrectionWidgetTooltip
        {
            get { return TranslationResource._("tooltip.correctionwidget"); }
        }

        public static string AllParametersTooltip
        {
            get { return TranslationResource._("tooltip.allparameters"); }
        }

        /// <summary>
        /// Window is the only entry in the menu. group.
        /// </summary>
        public static string Window
        {
            get { return TranslationResource._("menu.window"); }
        }
        /// <summary>
        /// UOscilloscope asks for title.uoscillograph, so its key says oscillograph, not
        /// oscilloscope.
        /// </summary>
        public static string UOscilloscope
        {
            get { return TranslationResource._("title.uoscillograph"); }
        }
    }
}
