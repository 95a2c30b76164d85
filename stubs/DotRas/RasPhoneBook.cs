// Stand-in for the DotRas library, which no package registry serves: only the members that WindowsVPNManager
// calls; dialling over PPTP, L2TP or IKEv2 needs the real library on Windows. This file: phone book entries kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DotRas
{
    public enum RasPhoneBookType
    {
        AllUsers
    }

    public enum RasVpnStrategy
    {
        PptpOnly,
        L2tpOnly,
        IkeV2Only
    }

    public enum RasEncryptionType
    {
        RequireMax
    }

    public enum RasPreSharedKey
    {
        Client
    }

    public class RasPhoneBook
    {
        static readonly Dictionary<string, RasEntryCollection> books = new Dictionary<string, RasEntryCollection>();

        public string Path { get; private set; }
        public RasEntryCollection Entries { get; private set; }

        public static string GetPhoneBookPath(RasPhoneBookType type)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Network\Connections\Pbk\rasphone.pbk");
        }

        public void Open(string path)
        {
            lock (books)
            {
                if (!books.ContainsKey(path))
                    books[path] = new RasEntryCollection();
                Path = path;
                Entries = books[path];
            }
        }
    }

    public class RasEntryCollection : KeyedCollection<string, RasEntry>
    {
        protected override string GetKeyForItem(RasEntry item)
        {
            return item.Name;
        }
    }

    public class RasEntryOptions
    {
        public bool RemoteDefaultGateway { get; set; } = true;
        public bool RequireDataEncryption { get; set; }
        public bool RequireMSChap2 { get; set; }
        public bool UsePreSharedKey { get; set; }
    }

    public class RasEntry
    {
        public string Name { get; private set; }
        public RasEntryOptions Options { get; } = new RasEntryOptions();
        public RasEncryptionType EncryptionType { get; set; }

        public static RasEntry CreateVpnEntry(string name, string phoneNumber, RasVpnStrategy strategy, RasDevice device)
        {
            return new RasEntry { Name = name };
        }

        public bool UpdateCredentials(RasPreSharedKey key, string value)
        {
            return true;
        }
    }
}
