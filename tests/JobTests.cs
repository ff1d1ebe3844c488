/*
 * Runs each job end to end through Program.Main with Lodging's helpers, building request folders
 * on disk and checking the exit code, the printed text and the saved reply files. The runs go
 * through the stub client, whose Send answers with the request's own parts, keeps One-Way/Push
 * contents under the data folder and hands them to the next request that has no parts. Runs share
 * the data folder and token file beside the test binaries, so tests that read them first drain,
 * delete or backdate them.
 */
using System;
using System.IO;
using Common;
using Xunit;

namespace SBR2Lodge.Tests
{
    /// <summary>
    /// One test a job, through Program as a user starts it.
    /// </summary>
    public class JobTests : Lodging
    {
        /// <summary>
        /// This must be the folder the AS4_DATA_DIR setting names, because Program puts the audit
        /// folder under it.
        /// </summary>
        private static readonly String DataDir = Path.Combine(AppContext.BaseDirectory, "data");

        /// <summary>
        /// This must be the file the SAML_TOKEN_FILE setting names, where Program keeps the token
        /// between runs.
        /// </summary>
        private static readonly String TokenFile = Path.Combine(AppContext.BaseDirectory, "saml-token.xml");

        [Fact]
        public void CommandLineMistakesPrintUsageOrTheMissingOptionAndReturnOne()
        {
            // An unknown flag prints the usage on standard output and the error on standard error.
            Assert.Equal(1, Run("-bogus", "x"));
            Assert.Contains("-exchangeProfile <exchangeProfile>", Output);
            Assert.Contains("Command line flag -bogus not recognized.", Errors);

            Assert.Equal(1, Run("-exchangeProfile", "sync.profile"));
            Assert.Contains("Required option -requestFolder not found.", Errors);
        }

        [Fact]
        public void SyncSendsTheSrpFilesAndSavesTheReplyInNameOrder()
        {
            Request("sync");
            // b.xml is written before a.xml, yet a.xml becomes response-attachment-1, so parts
            // follow file name order, not creation order.
            SrpPart("sync", "b.xml", "<b/>");
            SrpPart("sync", "a.xml", "<a/>");

            Assert.Equal(0, Lodge("sync.profile", "sync"));

            Assert.Equal("<a/>", Read("sync/Response/response-attachment-1.xml"));
            Assert.Equal("<b/>", Read("sync/Response/response-attachment-2.xml"));
            Assert.EndsWith(Path.Combine(Root, "sync", "Response", "response-attachment-2.xml") + Environment.NewLine, Output);
            // These lines come from the ProductID and TaxYear entries that Request writes to
            // request.props.
            Assert.Contains("Setting request property: ProductID=Tests", Output);
            Assert.Contains("Setting request property: TaxYear=2026", Output);
        }

        [Fact]
        public void PushSendsOneBundleOfRecordsWithTheBinaryOneInBase64()
        {
            Request("push");
            Bundle("push");
            Write("push/BBRPData/r1.txt", "first record");
            Write("push/BBRPData/RecordDelimiter/r1.props", "DocumentType=TEXT\nName=r1\n");
            // The bytes 0, 1, 2 are sent in Base64 as "AAEC", behind their record's delimiter.
            File.WriteAllBytes(Path.Combine(Root, "push/BBRPData/r2.bin"), new byte[] { 0, 1, 2 });
            Write("push/BBRPData/RecordDelimiter/r2.props", "DocumentType=BINARY\nName=r2\n");

            Assert.Equal(0, Lodge("push.profile", "push"));

            Assert.Equal("<Record_Delimiter DocumentType=\"TEXT\" Name=\"r1\"/>first record" + Environment.NewLine +
                         "<Record_Delimiter DocumentType=\"BINARY\" Name=\"r2\"/>AAEC",
                         Read("push/Response/response-attachment-1.txt"));
        }

        [Fact]
        public void ElsPriorYearSendsItsOneDataFileAsItIs()
        {
            Request("els");
            Bundle("els", "text/plain", "ELS\\ Approval\\ Number=12345\n");
            Write("els/BBRPData/upload.dat", "prior year return");
            // tmp.dat stands for a bundle an earlier run left; the reply holding only upload.dat's
            // text shows it is not sent.
            Write("els/BBRPData/tmp.dat", "bundle left by an earlier run");

            Assert.Equal(0, Lodge("push.profile", "els"));

            Assert.Equal("prior year return", Read("els/Response/response-attachment-1.txt"));
        }

        [Fact]
        public void PullReturnsWhatAPushLeftOnceAndThenNothing()
        {
            Request("drain");
            // A pull with no parts empties whatever earlier pushes kept, so the later pull sees
            // only this test's push.
            Assert.Equal(0, Lodge("pull.profile", "drain"));
            Request("push");
            Bundle("push");
            Record("push", "r1.txt", "kept record");
            Assert.Equal(0, Lodge("push.profile", "push"));

            Request("pull");
            Assert.Equal(0, Lodge("pull.profile", "pull"));
            // The pull hands back the pushed bundle's bytes, saved as .xml here where the push
            // saved them as .txt.
            Assert.Equal(Read("push/Response/response-attachment-1.txt"), Read("pull/Response/response-attachment-1.xml"));
            Assert.False(File.Exists(Path.Combine(Root, "pull/Response/response-attachment-2.xml")));

            Request("again");
            Assert.Equal(0, Lodge("pull.profile", "again"));
            // A pull that finds nothing kept leaves no Response folder at all.
            Assert.False(Directory.Exists(Path.Combine(Root, "again/Response")));
        }

        [Fact]
        public void PushAndPullSendsTheBundleForBbrpAndTheSrpPartsOtherwise()
        {
            Request("pp");
            SrpPart("pp", "a.xml", "<a/>");
            Bundle("pp");
            Record("pp", "r1.txt", "record");

            // With attachmentType BBRP the records are bundled, each behind a delimiter named from
            // its props; without it the same folder sends its SRP file.
            Assert.Equal(0, Lodge("pushpull.profile", "pp", "-attachmentType", "BBRP"));
            Assert.Equal("<Record_Delimiter Name=\"r1.txt\"/>record", Read("pp/Response/response-attachment-1.txt"));

            Assert.Equal(0, Lodge("pushpull.profile", "pp"));
            Assert.Equal("<a/>", Read("pp/Response/response-attachment-1.xml"));
        }

        [Fact]
        public void AuditNamesTheOverridingOwnerElseTheProfilesAndHoldsOnlyThisRun()
        {
            Request("owner");
            SrpPart("owner", "a.xml", "<a/>");

            // Only the owner's name is overridden; role, business ID and its type keep the
            // profile's values.
            Assert.Equal(0, Lodge("sync.profile", "owner", "-enableAudit", "true", "-overrideOwnerOrgName", "Other Org"));
            Assert.Contains("Owner: Other Org, Intermediary, 12345678901, ABN", Audit());

            Assert.Equal(0, Lodge("sync.profile", "owner", "-enableAudit", "true"));
            Assert.Contains("Owner: Sample Lodging Agency, Intermediary, 12345678901, ABN", Audit());
        }

        [Fact]
        public void SignInWritesTheTokenReusesItWhileFreshAndRefusesAnUnknownAlias()
        {
            Request("sign");
            SrpPart("sign", "a.xml", "<a/>");
            // Deleting the token file makes the first run issue a token rather than reuse one.
            File.Delete(TokenFile);

            Assert.Equal(0, Lodge("sync.profile", "sign", "-samlFlag", "true"));
            String token = File.ReadAllText(TokenFile);
            Assert.Contains(Alias, token);
            Assert.Contains(Utils.ReadSetting("VANGUARD_ENDPOINT_MOCK"), token);

            Assert.Equal(0, Lodge("sync.profile", "sign", "-samlFlag", "true", "-M2MSTSEndpoint", "TEST"));
            // A fresh token is reused as it is, even though an M2M endpoint is now given.
            Assert.Equal(token, File.ReadAllText(TokenFile));

            // Backdating the file two hours makes the token too old to reuse, so the next run
            // issues a new one against the M2M endpoint.
            File.SetLastWriteTime(TokenFile, DateTime.Now.AddHours(-2));
            Assert.Equal(0, Lodge("sync.profile", "sign", "-samlFlag", "true", "-M2MSTSEndpoint", "TEST"));
            Assert.Contains(Utils.ReadSetting("M2M_ENDPOINT_TEST"), File.ReadAllText(TokenFile));

            File.Delete(TokenFile);
            // With no token to reuse, issuing is tried and the unknown alias fails the run, naming
            // the alias in the error.
            Assert.Equal(1, Lodge("sync.profile", "sign", "-samlFlag", "true", "-certificateAlias", "ABRD:000_Unknown"));
            Assert.Contains("ABRD:000_Unknown", Errors);
        }

        [Fact]
        public void EndpointAndAttachmentTypeNamesAreCheckedWithoutRegardToCase()
        {
            Request("names");
            SrpPart("names", "a.xml", "<a/>");

            Assert.Equal(1, Lodge("sync.profile", "names", "-vanguardEndpoint", "XYZ"));
            Assert.Contains("Unable to find any matching value in enum VanguardServiceType", Errors);
            Assert.Equal(1, Lodge("sync.profile", "names", "-M2MSTSEndpoint", "XYZ"));
            Assert.Contains("Unable to find any matching value in enum M2MServiceType", Errors);
            Assert.Equal(1, Lodge("sync.profile", "names", "-attachmentType", "XYZ"));
            Assert.Contains("Unable to find any matching value in enum AttachmentType", Errors);

            // The lowercase "mock" is accepted where "XYZ" was refused.
            Assert.Equal(0, Lodge("sync.profile", "names", "-vanguardEndpoint", "mock"));
        }

        private static String Audit()
        {
            // Assert.Single fails unless the audit folder holds exactly one file, the one this run
            // wrote.
            return File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(DataDir, "audit"))));
        }
    }
}
