// Stand-in for the maker's engine (Quasar.*): save storage, a folder under the user's local application data; and the config file kept there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.Input;

namespace Quasar.GameUtils.Storage
{
    public partial interface IStorageFile
    {
        bool FileExists(string name);
        Stream OpenFile(string name, FileMode mode);
        void DeleteFile(string name);
    }

    public partial interface IStorageDevice { bool IsConnected { get; } }

    /// <summary>A folder on disk, as device and container.</summary>
    class FolderStorage : IStorageFile, IStorageDevice
    {
        readonly string folder;
        public FolderStorage(string folder) { this.folder = folder; }
        public bool IsConnected => true;
        public bool FileExists(string name) => File.Exists(Path.Combine(folder, name));
        public Stream OpenFile(string name, FileMode mode) { Directory.CreateDirectory(folder); return File.Open(Path.Combine(folder, name), mode); }
        public void DeleteFile(string name) => File.Delete(Path.Combine(folder, name));
    }

    public abstract class StorageManager
    {
        public enum IOType { Read, Write }
        public static StorageManager Instance { get; protected set; }

        readonly Queue<(PlayerIndex player, Action<IStorageFile, object> action, object parameters)> posted = new Queue<(PlayerIndex, Action<IStorageFile, object>, object)>();
        IStorageDevice picked;
        internal abstract IStorageFile Folder { get; }

        /// <summary>While false, posted actions wait.</summary>
        public bool SaveEnabled { get; set; } = true;
        public bool PlayerStorageDeviceReady(PlayerIndex player) => picked != null;
        /// <summary>Picks the storage folder and calls back with it as a connected device.</summary>
        public void AskForStorageDevice(PlayerIndex player, Action<IStorageDevice, PlayerIndex> callback)
        {
            picked = (IStorageDevice)Folder;
            callback?.Invoke(picked, player);
        }
        public void ClearStorageDevices() { picked = null; }

        /// <summary>Runs the action now with the container (null while no device is picked).</summary>
        public void Exec(PlayerIndex player, Action<IStorageFile, object> action, object parameters = null, IOType type = IOType.Read)
            => action(picked != null ? Folder : null, parameters);
        /// <summary>Queues the action for a later frame (see Update).</summary>
        public void Post(PlayerIndex player, Action<IStorageFile, object> action, object parameters = null, IOType type = IOType.Read)
            => posted.Enqueue((player, action, parameters));
        /// <summary>Runs the queued actions; the engine loop calls it once a frame.</summary>
        public void Update()
        {
            while (SaveEnabled && posted.Count > 0) { var p = posted.Dequeue(); Exec(p.player, p.action, p.parameters); }
        }
    }

    public class XNAStorageManager : StorageManager
    {
        readonly FolderStorage folder;
        XNAStorageManager(string name) { folder = new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), name)); }
        internal override IStorageFile Folder => folder;
        /// <summary>Files live in the folder name under the local application data folder.</summary>
        public static void Init(string name) { Instance = new XNAStorageManager(name); }
    }
}
namespace Quasar.GameUtils.Config
{
    using Quasar.GameUtils.Storage;

    /// <summary>An XML file of config sections, in the storage folder.</summary>
    public partial class ConfigFile
    {
        readonly string file, root;
        readonly List<GeneralConfigSection> sections = new List<GeneralConfigSection>();
        public ConfigFile(string file, string root) { this.file = file; this.root = root; }
        public void AddItem(GeneralConfigSection section) { sections.Add(section); }

        public void Save()
        {
            var doc = new XElement(root);
            foreach (var s in sections) doc.Add(s.ToXml());
            using (var st = StorageManager.Instance.Folder.OpenFile(file, FileMode.Create)) doc.Save(st);
        }

        public void Load()
        {
            var folder = StorageManager.Instance.Folder;
            if (!folder.FileExists(file)) return;
            XElement doc;
            using (var st = folder.OpenFile(file, FileMode.Open)) doc = XElement.Load(st);
            foreach (var s in sections) s.FromXml(doc.Element(GeneralConfigSection.Name));
        }
    }

    /// <summary>Sound and music volumes (Quasar.Audio, capped) and pad vibration (Gamepad.VibrationEnabled).</summary>
    public partial class GeneralConfigSection
    {
        internal const string Name = "General";
        readonly float maxSound, maxMusic;
        public GeneralConfigSection(float maxSoundVolume, float maxMusicVolume) { maxSound = maxSoundVolume; maxMusic = maxMusicVolume; }

        public float SoundVolume { get => Math.Min(Quasar.Audio.SoundVolume, maxSound); set => Quasar.Audio.SoundVolume = MathHelper.Clamp(value, 0, maxSound); }
        public float MusicVolume { get => Math.Min(Quasar.Audio.MusicVolume, maxMusic); set => Quasar.Audio.MusicVolume = MathHelper.Clamp(value, 0, maxMusic); }
        public bool VibrationEnabled { get => Gamepad.VibrationEnabled; set => Gamepad.VibrationEnabled = value; }

        internal XElement ToXml() => new XElement(Name, new XAttribute("SoundVolume", SoundVolume), new XAttribute("MusicVolume", MusicVolume), new XAttribute("VibrationEnabled", VibrationEnabled));
        internal void FromXml(XElement e)
        {
            SoundVolume = (float)e.Attribute("SoundVolume");
            MusicVolume = (float)e.Attribute("MusicVolume");
            VibrationEnabled = (bool)e.Attribute("VibrationEnabled");
        }
    }
}
