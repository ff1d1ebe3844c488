// A plain stand-in for the sign-in (STS) service, which is not rebuilt here: it issues a SAML-style
// assertion for any alias the keystore holds, and calls no endpoint.
using System;
using System.Security;
using System.Xml.Linq;
using Abr.AuskeyManager.KeyStore;

namespace Vanguard
{
    public static class SecurityTokenService
    {
        /// <summary>
        /// Returns an assertion naming the alias, the endpoint, the software product and the issue
        /// time; throws for an alias that the keystore lacks.
        /// </summary>
        public static String Issue(String endpoint, AbrKeyStore keyStore, String alias, SecureString password)
        {
            if (!keyStore.ContainsAlias(alias))
            {
                throw new ArgumentException("Alias " + alias + " is not in the keystore.");
            }

            XNamespace saml = "urn:oasis:names:tc:SAML:2.0:assertion";
            XElement assertion = new XElement(saml + "Assertion",
                new XAttribute(XNamespace.Xmlns + "saml", saml),
                new XAttribute("IssueInstant", DateTime.UtcNow.ToString("o")),
                new XElement(saml + "Issuer", endpoint),
                new XElement(saml + "Subject", new XElement(saml + "NameID", alias)),
                new XElement(saml + "AttributeStatement",
                    new XElement(saml + "Attribute", new XAttribute("Name", "Product"),
                        new XElement(saml + "AttributeValue", AbrProperties.Product))));
            return assertion.ToString();
        }
    }
}
