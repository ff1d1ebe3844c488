/*
 * Checks how PropertiesLoader reads props files and how lodging runs name and fill the reply files
 * under a request folder's Response directory. Each lodging test builds request folders with the
 * inherited Lodging helpers, runs a profile through Lodge, and then reads back what was saved
 * under Root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SBR2Lodge.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the props files' reading, the reply's file names, and the
    /// data files that a request folder's listing sends.
    /// </summary>
    public class RuleTests : Lodging
    {
        [Fact]
        public void PropertiesSkipCommentsSplitAtTheFirstEqualsUnquoteOnceAndKeepTheFirstKey()
        {
            // Each line tests one rule: the three comment prefixes are skipped, "no pair" has no
            // '=' and is dropped, " key = a=b " splits at the first '=' into key and "a=b", and
            // the later key=second loses to the first key.
            String file = Write("p/a.props", "; comment=1\n# comment=2\n' comment=3\nno pair\n key = a=b \nquoted=\"x\"\nsingle='y'\nlone=\"z\nkey=second\n");

            PropertiesLoader loader = new PropertiesLoader(file);

            // The names are compared as a list, so they must come back in the order they first
            // appear in the file.
            Assert.Equal(new List<String> { "key", "quoted", "single", "lone" }, loader.GetPropertyNames(null));
            Assert.Equal("a=b", loader.GetPropertyValue("key"));
            Assert.Equal("x", loader.GetPropertyValue("quoted"));
            Assert.Equal("y", loader.GetPropertyValue("single"));
            // A quote with no closing partner is kept, so "z gets only its opening quote back.
            Assert.Equal("\"z", loader.GetPropertyValue("lone"));
        }

        [Fact]
        public void AMissingPropertiesFileIsCreatedEmptyAndLeftClosed()
        {
            String file = Path.Combine(Root, "missing.props");

            Assert.Empty(new PropertiesLoader(file).GetPropertyNames(null));

            // Opening the file with FileShare.None throws if the loader still holds a handle, so
            // this empty block is the whole check.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void ReplyFileNamesKeepXmlForTheFirstTwoSrpPartsAndFollowTheMimeTypeAfterAndForBbrp()
        {
            Request("srp");
            SrpPart("srp", "a.xml", "a", "application/zip");
            SrpPart("srp", "b.xml", "b", "application/zip");
            SrpPart("srp", "c.xml", "c", "application/zip");
            Request("bbrp");
            Bundle("bbrp", "application/json");
            Record("bbrp", "r1.txt", "record");

            Assert.Equal(0, Lodge("sync.profile", "srp"));
            Assert.Equal(0, Lodge("push.profile", "bbrp"));

            // The third srp part has the same application/zip type as the first two, yet only it
            // takes .zip. The bbrp bundle's application/json type gives .json.
            Assert.Equal(new[] { "response-attachment-1.xml", "response-attachment-2.xml", "response-attachment-3.zip" }, Saved("srp"));
            Assert.Equal(new[] { "response-attachment-1.json" }, Saved("bbrp"));
        }

        [Fact]
        public void SrpSendsADataFileThatSortsAfterRequestProps()
        {
            Request("tr");
            // The name tr.xml sorts after the request's props file in a name-ordered listing, and
            // the part must still be sent.
            SrpPart("tr", "tr.xml", "<tr/>");

            Assert.Equal(0, Lodge("sync.profile", "tr"));

            Assert.Equal("<tr/>", Read("tr/Response/response-attachment-1.xml"));
        }

        [Fact]
        public void BbrpRecordsBesideTheirPropsSendTheSameBundleOnASecondRun()
        {
            Request("push");
            Bundle("push");
            Record("push", "x.txt", "one");
            Record("push", "y.txt", "two");
            // Each record is prefixed by a delimiter carrying its file name. The records are
            // joined by Environment.NewLine with no trailing newline.
            String bundle = "<Record_Delimiter Name=\"x.txt\"/>one" + Environment.NewLine + "<Record_Delimiter Name=\"y.txt\"/>two";

            Assert.Equal(0, Lodge("push.profile", "push"));
            Assert.Equal(bundle, Read("push/Response/response-attachment-1.txt"));
            // A second run over the same folder must save an identical bundle, with no record
            // doubled or dropped.
            Assert.Equal(0, Lodge("push.profile", "push"));
            Assert.Equal(bundle, Read("push/Response/response-attachment-1.txt"));
        }

        private String[] Saved(String folder)
        {
            String[] files = Directory.GetFiles(Path.Combine(Root, folder, "Response"));
            // Directory.GetFiles does not promise an order, so sorting makes the comparison with
            // the expected names stable.
            Array.Sort(files);
            return Array.ConvertAll(files, Path.GetFileName);
        }
    }
}
