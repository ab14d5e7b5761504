/*
 * Unpacks a firmware zip into the folder that contains it and reads manifest.json to find the
 * image files. Stale files that share names with zip entries are deleted first, then the archive
 * is extracted, then manifest paths are resolved against that folder. The byte-array properties
 * read from disk on every access and return null for any file that does not exist.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using Xamarin.Essentials;

namespace Quavatia.Util
{
    public class DFUFirmware
    {
        string ZipPath { get; }
        string AppPath { get; set; }
        string SoftDevicePath { get; set; }
        string BootLoaderPath { get; set; }
        string DataPath { get; set; }
        string ManifestPath { get; }
        string ParentDirectory { get; }
        /// <summary>
        /// Evaluating this reads all four files into memory; a manifest naming only bin_file and
        /// dat_file gives 2.
        /// </summary>
        public int AmountOfFilesToUpdate => new List<byte[]> { AppFile, SoftDeviceFile, BootloaderFile, DataFile }.Where(d => d != null).Count();
        /// <summary>
        /// Not cached: each access reads the whole file again.
        /// </summary>
        public byte[] AppFile => File.Exists(AppPath) ? File.ReadAllBytes(AppPath) : null;
        public byte[] SoftDeviceFile => File.Exists(SoftDevicePath) ? File.ReadAllBytes(SoftDevicePath) : null;
        public byte[] BootloaderFile => File.Exists(BootLoaderPath) ? File.ReadAllBytes(BootLoaderPath) : null;
        public byte[] DataFile => File.Exists(DataPath) ? File.ReadAllBytes(DataPath) : null;
        public string VersionName { get; set; }
        public DFUFirmware(string path)
        {
            ZipPath = path;
            // The zip's own folder with "/" appended serves as both the extraction target and the
            // manifest location.
            ParentDirectory = Directory.GetParent(ZipPath).FullName + "/";
            ManifestPath = ParentDirectory + "manifest.json";
            // Must precede extraction, because ExtractToDirectory(string, string) throws
            // IOException when a target file already exists, which would happen when a zip is
            // unpacked into a folder holding an earlier extraction.
            DeleteExistingFiles(ZipPath, ParentDirectory);
            ZipFile.ExtractToDirectory(ZipPath, ParentDirectory);
            ReadFilePaths();
        }

        void DeleteExistingFiles(string zipPath, string directory)
        {
            string[] existingFiles = Directory.GetFiles(ParentDirectory);
            using var zip = ZipFile.OpenRead(zipPath);

            foreach (var entry in zip.Entries)
            {
                // Matches an existing file's bare name against the entry's full name, ignoring
                // case.
                string file = existingFiles.FirstOrDefault(existingFile => Path.GetFileName(existingFile).Equals(entry.FullName, StringComparison.OrdinalIgnoreCase));
                if (file != null) File.Delete(file);
            }
        }
        void ReadFilePaths()
        {
            string json = File.ReadAllText(ManifestPath);
            var manifest = JObject.Parse(json);

            // The manifest must contain manifest.application, or the chained indexers throw; a
            // missing file key yields just ParentDirectory, which File.Exists rejects, so that
            // property returns null.
            AppPath = ParentDirectory + (string)manifest["manifest"]["application"]["bin_file"];
            SoftDevicePath = ParentDirectory + (string)manifest["manifest"]["application"]["soft_file"];
            BootLoaderPath = ParentDirectory + (string)manifest["manifest"]["application"]["boot_file"];
            DataPath = ParentDirectory + (string)manifest["manifest"]["application"]["dat_file"];
        }
    }
}
