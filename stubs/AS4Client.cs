// A small replacement for the AS4 (ebMS3) client library, which can't be had here. Send is a plain
// stand-in for the gateway: it answers from the request itself and keeps One-Way/Push contents on disk
// for a later One-Way/Pull, and it reaches no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IBM_AS4Client
{
    public static class AS4ClientFactory
    {
        /// <summary>
        /// Returns a client on configDir's exchange profiles; creates dataDir, and auditFolder when
        /// it is not null.
        /// </summary>
        public static AS4Client GetClient(String configDir, String dataDir, String password, String auditFolder)
        {
            if (!Directory.Exists(configDir))
            {
                throw new DirectoryNotFoundException("AS4 configuration folder " + configDir + " does not exist.");
            }
            Directory.CreateDirectory(dataDir);
            if (auditFolder != null)
            {
                Directory.CreateDirectory(auditFolder);
            }
            return new AS4Client(configDir, dataDir, auditFolder);
        }
    }

    public class AS4Client
    {
        private readonly String configDir;
        private readonly String dataDir;
        private readonly String auditFolder;

        internal AS4Client(String configDir, String dataDir, String auditFolder)
        {
            this.configDir = configDir;
            this.dataDir = dataDir;
            this.auditFolder = auditFolder;
        }

        /// <summary>
        /// Reads the exchange profile file of that name from the configuration folder.
        /// </summary>
        public Profile GetProfile(String name)
        {
            return new Profile(Path.Combine(configDir, name));
        }

        public Request CreateRequest(Profile profile)
        {
            return new Request(profile);
        }

        /// <summary>
        /// The gateway's stand-in. A request with parts is answered with its own parts and message
        /// properties; under One-Way/Push the parts' contents are also kept. A request with no parts
        /// is answered with the contents kept by earlier pushes, which are then removed.
        /// </summary>
        public Response Send(Request request, String samlToken)
        {
            RequestUserMessage message = request.GetUserMessage();
            if (auditFolder != null)
            {
                WriteAudit(request, samlToken);
            }

            String pushedFolder = Path.Combine(dataDir, "pushed");
            List<ResponsePart> attachments = new List<ResponsePart>();
            if (message.Parts.Count > 0)
            {
                bool isPush = "One-Way/Push".Equals(request.Profile.GetPattern(), StringComparison.InvariantCultureIgnoreCase);
                foreach (RequestPart part in message.Parts)
                {
                    byte[] content = File.ReadAllBytes(part.File);
                    Dictionary<String, String> properties = new Dictionary<String, String>(part.Properties);
                    properties["mimeType"] = part.ContentType;
                    attachments.Add(new ResponsePart(content, properties));
                    if (isPush)
                    {
                        Directory.CreateDirectory(pushedFolder);
                        File.WriteAllBytes(Path.Combine(pushedFolder, DateTime.UtcNow.Ticks.ToString("D20") + "-" + attachments.Count + ".dat"), content);
                    }
                }
            }
            else if (Directory.Exists(pushedFolder))
            {
                List<String> kept = new List<String>(Directory.GetFiles(pushedFolder));
                kept.Sort(StringComparer.Ordinal);
                foreach (String file in kept)
                {
                    attachments.Add(new ResponsePart(File.ReadAllBytes(file), null));
                    File.Delete(file);
                }
            }

            Dictionary<String, String> messageProperties = message.Properties.Count > 0 ? new Dictionary<String, String>(message.Properties) : null;
            return new Response(new ResponseUserMessage(messageProperties, attachments));
        }

        private void WriteAudit(Request request, String samlToken)
        {
            Profile profile = request.Profile;
            RequestUserMessage message = request.GetUserMessage();
            StringBuilder audit = new StringBuilder();
            audit.AppendLine("Pattern: " + profile.GetPattern());
            audit.AppendLine("Owner: " + profile.GetOwnerName() + ", " + profile.GetOwnerRole() + ", " + profile.GetOwnerBusinessId() + ", " + profile.GetOwnerBusinessIdType());
            audit.AppendLine("Action: " + message.ActionName);
            audit.AppendLine("Service: " + message.ServiceName + ", " + message.ServiceType);
            audit.AppendLine("ConversationId: " + message.ConversationId);
            foreach (KeyValuePair<String, String> pair in message.Properties)
            {
                audit.AppendLine("Property: " + pair.Key + "=" + pair.Value);
            }
            foreach (RequestPart part in message.Parts)
            {
                audit.AppendLine("Part: " + part.ContentID + ", " + part.ContentType + ", " + part.OriginalFileName);
                foreach (KeyValuePair<String, String> pair in part.Properties)
                {
                    audit.AppendLine("  Part property: " + pair.Key + "=" + pair.Value);
                }
            }
            audit.AppendLine("Token: " + samlToken);
            File.WriteAllText(Path.Combine(auditFolder, "send-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + ".txt"), audit.ToString());
        }
    }

    /// <summary>
    /// An exchange profile: key=value lines of Pattern, OwnerName, OwnerRole, OwnerBusinessId and
    /// OwnerBusinessIdType.
    /// </summary>
    public class Profile
    {
        private readonly Dictionary<String, String> values = new Dictionary<String, String>();

        internal Profile(String file)
        {
            foreach (String line in File.ReadAllLines(file))
            {
                int index = line.IndexOf('=');
                if (index > 0 && !line.StartsWith("#"))
                {
                    values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        private String Get(String key)
        {
            String value;
            values.TryGetValue(key, out value);
            return value;
        }

        public String GetPattern()
        {
            return Get("Pattern");
        }

        public String GetOwnerName()
        {
            return Get("OwnerName");
        }

        public String GetOwnerRole()
        {
            return Get("OwnerRole");
        }

        public String GetOwnerBusinessId()
        {
            return Get("OwnerBusinessId");
        }

        public String GetOwnerBusinessIdType()
        {
            return Get("OwnerBusinessIdType");
        }

        public void SetOwner(String name, String role, String businessId, String businessIdType)
        {
            values["OwnerName"] = name;
            values["OwnerRole"] = role;
            values["OwnerBusinessId"] = businessId;
            values["OwnerBusinessIdType"] = businessIdType;
        }
    }
}
