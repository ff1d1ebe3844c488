// A stand-in for the credential keystore library, which can't be had here. It reads a plain XML
// keystore, <keystore><credential alias="..."/>...</keystore>, and knows its aliases; it holds no keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Abr.AuskeyManager.KeyStore
{
    public static class AbrProperties
    {
        internal static String Product { get; private set; }

        /// <summary>
        /// Keeps the software's details; the STS stand-in names the product in its token.
        /// </summary>
        public static void SetSoftwareInfo(String organisation, String product, String version, String date)
        {
            Product = product;
        }
    }

    public class AbrKeyStore
    {
        private readonly HashSet<String> aliases;

        public AbrKeyStore(Stream stream)
        {
            aliases = new HashSet<String>(XDocument.Load(stream).Root.Elements("credential").Select(credential => (String)credential.Attribute("alias")));
        }

        internal bool ContainsAlias(String alias)
        {
            return aliases.Contains(alias);
        }
    }
}
