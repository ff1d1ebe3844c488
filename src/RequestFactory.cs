using IBM_AS4Client;
using Common;
using Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;

namespace SBR2Lodge
{
    /// <summary>
    /// Loads request.props from the request folder and builds an AS4 request from the named
    /// exchange profile.
    /// </summary>
    class RequestFactory
    {

        private String profileName;
        private Profile profile;
        private Request request;
        private RequestUserMessage requestUserMessage;
        private PropertiesLoader propsLoader;
        public Profile Profile { get { return profile; } }

        public RequestFactory(String profileName)
        {
            this.profileName=profileName;
        }
        /// <summary>
        /// Calls AS4 Client API to create a Profile object using the name of the file specified on the call to this method.
        /// If owner information is specified on the call to this method, sets the owner information within the Profile object.
        /// Assuming a Profile object was successfully created, creates a Request object using the Profile object.  Once the
        /// Request object is constructed, calls methods in the AS4 Client API to set information unique to a specific message.
        /// </summary>
        public Request GetRequest(String requestBasePath, String overrideOwnerOrgName, String overrideOwnerOrgRole,
                                  String overrideOwnerOrgBusinessId, String overrideOwnerOrgBusinessIdType, AS4Client client)
        {
            InstanceLogger.InstanceLog.Info("=================" + DateTime.Now.ToString("HH:mm:ss") + "=====================");
            InstanceLogger.InstanceLog.Info("Creating AS4Client Object");
            InstanceLogger.InstanceLog.Info("=================" + DateTime.Now.ToString("HH:mm:ss") + "=====================");
            InstanceLogger.InstanceLog.Info("Creating AS4Client Object finished");

            String propertyFileName = requestBasePath + Path.DirectorySeparatorChar + "request.props";
            propsLoader = new PropertiesLoader(propertyFileName);

            InstanceLogger.InstanceLog.Info("=================" + DateTime.Now.ToString("HH:mm:ss") + "=====================");
            InstanceLogger.InstanceLog.Info("Calling AS4Client.getProfile to Retrieve profile information using the file name for the exchange profile.");
            profile = client.GetProfile(profileName);
            InstanceLogger.InstanceLog.Info("=================" + DateTime.Now.ToString("HH:mm:ss") + "=====================");
            InstanceLogger.InstanceLog.Info("AS4Client.getProfile finished." + Environment.NewLine);
            
            // An empty or null override falls back to the owner value held in the profile, so
            // SetOwner always receives a complete owner.
            overrideOwnerOrgName = String.IsNullOrEmpty(overrideOwnerOrgName) ? profile.GetOwnerName() : overrideOwnerOrgName;
            overrideOwnerOrgRole = String.IsNullOrEmpty(overrideOwnerOrgRole) ? profile.GetOwnerRole() : overrideOwnerOrgRole;
            overrideOwnerOrgBusinessId = String.IsNullOrEmpty(overrideOwnerOrgBusinessId) ? profile.GetOwnerBusinessId() : overrideOwnerOrgBusinessId;
            overrideOwnerOrgBusinessIdType = String.IsNullOrEmpty(overrideOwnerOrgBusinessIdType) ? profile.GetOwnerBusinessIdType() : overrideOwnerOrgBusinessIdType;

            profile.SetOwner(overrideOwnerOrgName, overrideOwnerOrgRole, overrideOwnerOrgBusinessId, overrideOwnerOrgBusinessIdType);

            request = client.CreateRequest(profile);
            requestUserMessage = request.GetUserMessage();

            InstanceLogger.InstanceLog.Info(profile.GetPattern());           
            String msg = String.Empty;
            // Pull requests get no action, service or properties from request.props; only push or
            // sync patterns set them.
            if (!profile.GetPattern().Equals(InteractionType.ONE_WAY_SELECT_PULL.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                SetRequestHeader();
                SetRequestProperties(ref msg);

                InstanceLogger.InstanceLog.Info(msg);
            }
            return request;
        }

        /// <summary>
        /// Helper method to call API methods related to setting various
        /// information to the request.
        /// </summary>
        public void SetRequestHeader()
        {
            requestUserMessage.SetActionName(propsLoader.GetPropertyValue("ActionName"));
            requestUserMessage.SetService(propsLoader.GetPropertyValue("ServiceName"), null);
            requestUserMessage.SetConversationId(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Every remaining property is set on the message, and a line for each is added to Msg.
        /// </summary>
        public void SetRequestProperties(ref String Msg)
        {
            List<String> excludedProperties = new List<String>();
            excludedProperties.Add("ActionName");
            excludedProperties.Add("ServiceName");

            foreach (String aProperty in propsLoader.GetPropertyNames(excludedProperties))
            {
                String propertyVal = propsLoader.GetPropertyValue(aProperty);
                requestUserMessage.SetMessageProperty(aProperty, propertyVal);
                Msg += ("Setting request property: " + aProperty + "=" + propertyVal + Environment.NewLine);
            }
        }

    }
}
