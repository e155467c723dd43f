using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using TortaZa.Helpers.AppConfigs;

namespace TortaZa
{
    /// <summary>
    /// The add-in's settings, type trees and per-document results, loaded from the files that
    /// ship beside the add-in.
    /// </summary>
    public static class App
    {
        static App()
        {
            Load();
        }

        /// <summary>
        /// The add-in's own folder (not that of a shadow copy), where its resources are.
        /// </summary>
        public static string AddinPath { get; } = Path.GetDirectoryName(new Uri(typeof(App).Assembly.CodeBase).LocalPath);

        public static string AppPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TortaZa");

        public static string AssemblyProduct => typeof(App).Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

        public static AppSetting Setting { get; private set; }

        public static CorrectionTypeModel CorrectionType { get; private set; }

        public static List<MistakeTypeModel> SelectedMistakeTypes { get; private set; }

        public static bool UseCorrectionType => Setting.Systemd.UseCorrectionType.GetValue();

        public static HighAccuracyOrFullItem Expectation => Setting.Systemd.Expectation.GetValues<HighAccuracyOrFullItem>();

        public static Environments CurrentEnvironment => Setting.Systemd.Environment.GetValues<Environments>();

        public static CorrectionHostFactory CorrectionHostFactory { get; } = new CorrectionHostFactory();

        public static CorrectionInformationCollection CorrectionMistakeTemporary { get; } = new CorrectionInformationCollection();

        /// <summary>
        /// Reads the settings and the mistake-type and correction-type trees, once, when the add-in
        /// first reaches App.
        /// </summary>
        private static void Load()
        {
            Setting = Read<AppSetting>("settings.json");
            SelectedMistakeTypes = Read<List<MistakeTypeModel>>("mistake_types.json");
            CorrectionType = Read<CorrectionTypeModel>("correction_types.json");
            CorrectionType.SetTreeSelected();
        }

        private static T Read<T>(string fileName)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AddinPath, "Resources", fileName)));
        }

        public static string GetOemName()
        {
            return Setting.Systemd.OemName.Values;
        }

        /// <summary>
        /// The file's path in the folder of the resource type and the document's hash; the folder
        /// is made when missing.
        /// </summary>
        public static string GetAppSpecialPath(AppdataResourceTypes type, string fileHash, string fileName)
        {
            string folder = Path.Combine(AppPath, type.ToString().Replace('_', '\\'), fileHash);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// The document's entry, made and kept when it has none yet.
        /// </summary>
        public static CorrectionInformationEntity GetCorrectionInformation(string fullName)
        {
            CorrectionInformationEntity entity = CorrectionMistakeTemporary.FindName(fullName, HostProducts.Word);
            if (entity == null)
            {
                entity = new CorrectionInformationEntity { FullPath = fullName, HostProduct = HostProducts.Word };
                CorrectionMistakeTemporary.Add(entity, HostProducts.Word);
            }
            return entity;
        }

        public static bool IsRangeInTable(Range range, CorrectionInformationEntity information)
        {
            return information?.TableEntity?.listFormulaCheckItemReqDTO.Any(x => x.StartPosition <= range.Start && range.End <= x.EndPosition) == true;
        }
    }
}
