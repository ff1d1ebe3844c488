using IBM_AS4Client;
using Common;
using Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SBR2Lodge
{
    /// <summary>
    /// Builds the request's attachment parts from files under the attachment root folder, and
    /// writes reply attachments to disk.
    /// </summary>
    class MessageAttachments
    {
        private readonly string _attachmentRootFolder;
        private readonly InteractionType _interactionType;

        public MessageAttachments(string attachmentRootFolder, InteractionType interactionType)
        {
            _attachmentRootFolder = attachmentRootFolder;
            _interactionType = interactionType;
        }

        /// <summary>
        /// Helper method for assembling attachment parts for the client the same way the test tool does.
        /// Also adds the attachment parts to the request.
        /// The client requires specific structure for the attachment parts that can drive slightly different
        /// assembly plans for different messages.  This class contains a method that assemble attachment
        /// parts like the ones in the reference test tool.  If a user wants to construct these parts in a
        /// different way, they can and that code need to reside in the user application.  This would allow
        /// a user to potentially plan for possible responses like Fault, Receipt, Response or other as
        /// user messages.  They may also wish to check if response user message exists and parse out the
        /// attachment in that that message if it exists.
        /// </summary>
        /// <param name="requestMessage"></param>
        public void AttachParts(Request requestMessage, AttachmentType attachmentType)
        {
            RequestUserMessage requestUserMessage = requestMessage.GetUserMessage();

            // A null attachment type under Two-Way/Push-and-Pull is handled as SRP. One-Way/Pull,
            // or an unrecognised attachment type, adds no parts at all.
            if (_interactionType == InteractionType.TWO_WAY_SYNC || (_interactionType == InteractionType.TWO_WAY_PUSH_PULL && (attachmentType == null ||
                attachmentType == AttachmentType.SRP)))
            {
                AssembleSrpRequest(requestUserMessage);
            }
            else if (_interactionType == InteractionType.ONE_WAY_PUSH || (_interactionType == InteractionType.TWO_WAY_PUSH_PULL && attachmentType == AttachmentType.BBRP))
            {
                AssembleBbrpRequest(requestUserMessage);
            }
        }

        /// <summary>
        /// Attachment data files and their .props files are each sorted by name and paired by
        /// position, so the nth props file describes the nth data file.
        /// </summary>
        public void AssembleSrpRequest(RequestUserMessage requestUserMessage)
        {

            string propertiesFolder = _attachmentRootFolder + Path.DirectorySeparatorChar + "AttachmentProps";

            try
            {
                InstanceLogger.InstanceLog.Info("Loading Attachment files from: ");
                // Only data files are counted here: GetFiles does not list the AttachmentProps
                // folder, and request.props is left out with the other .props files. There must be
                // at least as many data files as props files, or files[i] throws.
                List<String> files = Directory.GetFiles(_attachmentRootFolder + Path.DirectorySeparatorChar).Where(a => !a.EndsWith(".props")).OrderBy(a => a).ToList();

                List<string> propFiles = Directory.GetFiles(propertiesFolder, "*.props").OrderBy(a => a).ToList();

                for (int i = 0; i < propFiles.Count; i++)
                {
                    PropertiesLoader props = new PropertiesLoader(propFiles[i]);
                    InstanceLogger.InstanceLog.Info("Building attachment part.");
                    RequestPart attachmentPart = requestUserMessage.CreatePart();
                    attachmentPart.SetContentID(props.GetPropertyValue("ContentID"));
                    attachmentPart.SetContentType(props.GetPropertyValue("ContentType"));
                    attachmentPart.SetOriginalFileName(props.GetPropertyValue("OriginalFileName"));

                    // This pairing breaks if an extra or missing data file shifts the sorted
                    // order.
                    attachmentPart.SetFile(files[i]);

                    List<String> excludedProperties = new List<String>();
                    excludedProperties.Add("ContentID");
                    excludedProperties.Add("ContentType");
                    excludedProperties.Add("OriginalFileName");

                    foreach (String aProperty in props.GetPropertyNames(excludedProperties))
                    {
                        attachmentPart.SetProperty(aProperty, props.GetPropertyValue(aProperty));
                    }
                    requestUserMessage.AddAttachmentPart(attachmentPart);
                }
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped here, with its message and the original kept as the
                // inner exception. A missing folder throws DirectoryNotFoundException, which
                // derives from IOException.
                throw new IOException("Error when trying to list Property/Attachment files: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Helper method for assembling BBRP service message attachment parts for the client.
        /// Also adds the attachment parts to the request.
        /// </summary>
        /// <param name="requestUserMessage"></param>
        public void AssembleBbrpRequest(RequestUserMessage requestUserMessage)
        {
            string propertiesFile = _attachmentRootFolder + Path.DirectorySeparatorChar + "Attachment.props";
            InstanceLogger.InstanceLog.Info("Loading Attachments properties from: " + propertiesFile);

            PropertiesLoader props = new PropertiesLoader(propertiesFile);
            RequestPart attachmentPart = requestUserMessage.CreatePart();
            attachmentPart.SetContentID(props.GetPropertyValue("ContentID"));
            attachmentPart.SetContentType(props.GetPropertyValue("ContentType"));
            attachmentPart.SetOriginalFileName(props.GetPropertyValue("OriginalFileName"));

            List<String> excludedProperties = new List<String>();
            excludedProperties.Add("ContentID");
            excludedProperties.Add("ContentType");
            excludedProperties.Add("OriginalFileName");

            List<String> propertyNames = props.GetPropertyNames(excludedProperties);
            bool isTaxPayerPriorYear = false;
            foreach (String aProperty in propertyNames)
            {

                // Backslashes are removed from the property name sent, but the raw escaped name is
                // still used for the lookup and the ELS check.
                attachmentPart.SetProperty(aProperty.Replace("\\", string.Empty), props.GetPropertyValue(aProperty));
                // The key holds backslash-escaped spaces, so the match is against the escaped form
                // "ELS\ Approval\ Number" as written in the props file.
                if (aProperty.Trim().Contains("ELS\\ Approval\\ Number"))
                    isTaxPayerPriorYear = true;
            }

            string attachmentPathFolder = _attachmentRootFolder + Path.DirectorySeparatorChar + "BBRPData" + Path.DirectorySeparatorChar;
            // This is the same folder as attachmentPathFolder; record props files and data files
            // sit side by side.
            string attachmentProperties = _attachmentRootFolder + Path.DirectorySeparatorChar + "BBRPData" + Path.DirectorySeparatorChar;
            // tmp.dat is created inside the data folder, so the data files' listings leave it out.
            string tempFile = attachmentPathFolder + "tmp.dat";

            try
            {
                List<String> attachmentFiles;
                if (isTaxPayerPriorYear)
                {
                    attachmentFiles = Directory.GetFiles(attachmentPathFolder).Where(a => a != tempFile).OrderBy(a => a).ToList();

                    // Only a log entry; the first file by name is still sent. An empty folder
                    // throws when the list is indexed.
                    if (attachmentFiles.Count > 1)
                        InstanceLogger.InstanceLog.Info("Found multiple attachment files which is not expected in case of ELS prior year requests. Check your request folder");
                    attachmentPart.SetFile(attachmentFiles[0]);
                }
                else
                {

                    attachmentFiles = Directory.GetFiles(attachmentPathFolder).Where(a => !a.EndsWith(".props") && a != tempFile).OrderBy(a => a).ToList();

                    // Record props files are paired by sorted position with attachmentFiles, which
                    // lists the data files alone.
                    List<String> propFiles = Directory.GetFiles(attachmentProperties, "*.props").OrderBy(a => a).ToList();

                    // Falls back to a RecordDelimiter subfolder for the props files when none sit
                    // beside the data.
                    if (propFiles.Count <= 0)
                    {
                        propFiles = Directory.GetFiles(attachmentProperties + "RecordDelimiter" + Path.DirectorySeparatorChar, "*.props").OrderBy(a => a).ToList();
                        InstanceLogger.InstanceLog.Info("Loading Attachment files from: " + attachmentPathFolder + "RecordDelimiter");
                    }
                    else
                        InstanceLogger.InstanceLog.Info("Loading Attachment files from: " + attachmentPathFolder);

                    // Each record is written as a <Record_Delimiter key="value" .../> header
                    // followed by its content. Records are separated by newlines, with none before
                    // the first.
                    using (TextWriter tw = File.CreateText(tempFile))
                    {
                        for (int i = 0; i < propFiles.Count; i++)
                        {
                            if (i > 0)
                                tw.Write(Environment.NewLine);

                            tw.Write("<Record_Delimiter ");

                            PropertiesLoader recordProps = new PropertiesLoader(propFiles[i]);

                            List<string> fileProps = recordProps.GetPropertyNames(null);
                            bool bin = false;

                            for (int j = 0, size = fileProps.Count; j < size; j++)
                            {
                                string key = fileProps[j];
                                string value = recordProps.GetPropertyValue(fileProps[j]);

                                // A DocumentType of BINARY, in any case, makes the record content
                                // Base64 text; otherwise the file is copied in as text.
                                if (key.Trim().Equals("DocumentType") && value.Trim().Equals("BINARY", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    bin = true;
                                }

                                tw.Write(key);
                                tw.Write("=\"");
                                tw.Write(value);
                                tw.Write("\"");

                                // The closing "/>" is only written after the last property, so a
                                // props file with no properties leaves the tag open.
                                if (j != size - 1)
                                {
                                    tw.Write(" ");
                                }
                                else
                                {
                                    tw.Write("/>");
                                }
                            }

                            if (!bin)
                                tw.Write(Utils.ReadFile2String(attachmentFiles[i]));
                            else
                                tw.Write(Utils.Base64Encode(Utils.ReadFile(attachmentFiles[i])));

                        }

                        // SetFile is called while the writer is still open, so the file is only
                        // flushed when the using block ends.
                        attachmentPart.SetFile(tempFile);
                    }
                }

                requestUserMessage.AddAttachmentPart(attachmentPart);
            }
            catch (Exception ex)
            {
                // Every failure is rewrapped as a plain Exception carrying its message, with the
                // original kept as the inner exception.
                throw new Exception("Error when trying to list Property/Attachment files: " + ex.Message, ex);
            }

        }


        /// <summary>
        /// Writes each reply attachment as response-attachment-N with a number that starts at 1,
        /// and appends each path to resFile.
        /// </summary>
        public void SaveParts(Response response, string attachmentsPath, ref List<String> resFile, bool isBbrp)
        {
            ResponseUserMessage responseUserMessage = response.GetUserMessage();

            InstanceLogger.InstanceLog.Info("Processing response user message as expected per message exchange pattern.");

            if (responseUserMessage.GetMessageProperties() != null)
            {
                InstanceLogger.InstanceLog.Info("Response user message had following properties: ");
                foreach (KeyValuePair<String, String> pair in responseUserMessage.GetMessageProperties())
                {
                    InstanceLogger.InstanceLog.Info(pair.Key + "=" + pair.Value);
                }
            }
            else
            {
                InstanceLogger.InstanceLog.Info("Response user message had no properties.");
            }

            List<ResponsePart> responseAttachments = responseUserMessage.GetAttachments();

            if (responseAttachments.Count > 0)
            {
                InstanceLogger.InstanceLog.Info("Processing " + (responseAttachments.Count > 1 ? responseAttachments.Count + " " : "")
                        + "response user message attachment" + (responseAttachments.Count > 1 ? "s" : "") + ".");
            }
            else
            {
                InstanceLogger.InstanceLog.Info("No response user message attachments received.");
            }

            // Only expects 1 attachment but will loop through any attachments it gets.
            int responseCount = 0;
            foreach (ResponsePart responseAttachment in responseAttachments)

            {
                String responseFileExt;
                // The default extension is .txt for BBRP and .xml otherwise; a mimeType property
                // can change it.
                if (isBbrp)
                {
                    responseFileExt = ".txt";
                }
                else
                {
                    responseFileExt = ".xml";
                }

                if (!Directory.Exists(attachmentsPath))
                    Directory.CreateDirectory(attachmentsPath);

                String responseFileName;
                if (responseAttachment.GetProperties() != null)
                {
                    InstanceLogger.InstanceLog.Info("Response attachment " + responseCount + " had properties: ");
                    foreach (KeyValuePair<String, String> pair in responseAttachment.GetProperties())
                    {
                        InstanceLogger.InstanceLog.Info(pair.Key + "=" + pair.Value);
                        // Non-BBRP replies only look at mimeType from the third attachment on,
                        // because responseCount is 0-based here. For example, attachment index 2
                        // qualifies and index 1 keeps .xml.
                        if ((isBbrp || !isBbrp && responseCount > 1) && "mimeType".Equals(pair.Key, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if ("application/zip".Equals(pair.Value, StringComparison.InvariantCultureIgnoreCase))
                            {
                                responseFileExt = ".zip";
                            }
                            else if ("application/json".Equals(pair.Value, StringComparison.InvariantCultureIgnoreCase))
                            {
                                responseFileExt = ".json";
                            }
                        }
                    }
                }
                else
                {
                    InstanceLogger.InstanceLog.Info("Response attachment " + responseCount + " had no properties.");
                }

                // The pre-increment makes the file names 1-based while the log lines above use the
                // 0-based count.
                responseFileName = attachmentsPath + Path.DirectorySeparatorChar + "response-attachment-" + ++responseCount + responseFileExt;
                InstanceLogger.InstanceLog.Info("Writing response attachment to " + responseFileName);
                responseAttachment.WriteToFile(responseFileName);

                resFile.Add(responseFileName);
            }
        }
    }
}
