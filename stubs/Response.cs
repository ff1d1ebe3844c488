// Part of the small replacement for the AS4 client library: the reply that the gateway's stand-in
// builds, with its message properties and attachments.
using System;
using System.Collections.Generic;
using System.IO;

namespace IBM_AS4Client
{
    public class Response
    {
        private readonly ResponseUserMessage userMessage;

        internal Response(ResponseUserMessage userMessage)
        {
            this.userMessage = userMessage;
        }

        public ResponseUserMessage GetUserMessage()
        {
            return userMessage;
        }
    }

    public class ResponseUserMessage
    {
        private readonly Dictionary<String, String> messageProperties;
        private readonly List<ResponsePart> attachments;

        internal ResponseUserMessage(Dictionary<String, String> messageProperties, List<ResponsePart> attachments)
        {
            this.messageProperties = messageProperties;
            this.attachments = attachments;
        }

        /// <summary>
        /// The reply's message properties, or null when it has none.
        /// </summary>
        public Dictionary<String, String> GetMessageProperties()
        {
            return messageProperties;
        }

        public List<ResponsePart> GetAttachments()
        {
            return attachments;
        }
    }

    public class ResponsePart
    {
        private readonly byte[] content;
        private readonly Dictionary<String, String> properties;

        internal ResponsePart(byte[] content, Dictionary<String, String> properties)
        {
            this.content = content;
            this.properties = properties;
        }

        /// <summary>
        /// The part's properties, or null when it has none.
        /// </summary>
        public Dictionary<String, String> GetProperties()
        {
            return properties;
        }

        public void WriteToFile(String path)
        {
            File.WriteAllBytes(path, content);
        }
    }
}
