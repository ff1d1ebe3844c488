// Part of the small replacement for the AS4 client library: the request that the client sends, with
// its user message and attachment parts. A part keeps its file's path; the file is read when sent.
using System;
using System.Collections.Generic;

namespace IBM_AS4Client
{
    public class Request
    {
        private readonly RequestUserMessage userMessage = new RequestUserMessage();

        internal Request(Profile profile)
        {
            Profile = profile;
        }

        internal Profile Profile { get; }

        public RequestUserMessage GetUserMessage()
        {
            return userMessage;
        }
    }

    public class RequestUserMessage
    {
        internal String ActionName { get; private set; }
        internal String ServiceName { get; private set; }
        internal String ServiceType { get; private set; }
        internal String ConversationId { get; private set; }
        internal Dictionary<String, String> Properties { get; } = new Dictionary<String, String>();
        internal List<RequestPart> Parts { get; } = new List<RequestPart>();

        public void SetActionName(String actionName)
        {
            ActionName = actionName;
        }

        public void SetService(String name, String type)
        {
            ServiceName = name;
            ServiceType = type;
        }

        public void SetConversationId(String conversationId)
        {
            ConversationId = conversationId;
        }

        public void SetMessageProperty(String name, String value)
        {
            Properties[name] = value;
        }

        public RequestPart CreatePart()
        {
            return new RequestPart();
        }

        public void AddAttachmentPart(RequestPart part)
        {
            Parts.Add(part);
        }
    }

    public class RequestPart
    {
        internal String ContentID { get; private set; }
        internal String ContentType { get; private set; }
        internal String OriginalFileName { get; private set; }
        internal String File { get; private set; }
        internal Dictionary<String, String> Properties { get; } = new Dictionary<String, String>();

        public void SetContentID(String contentId)
        {
            ContentID = contentId;
        }

        public void SetContentType(String contentType)
        {
            ContentType = contentType;
        }

        public void SetOriginalFileName(String originalFileName)
        {
            OriginalFileName = originalFileName;
        }

        public void SetFile(String path)
        {
            File = path;
        }

        public void SetProperty(String name, String value)
        {
            Properties[name] = value;
        }
    }
}
