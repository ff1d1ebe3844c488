using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

// Every run of the program shares its data folder, token file and console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SBR2Lodge.Tests
{
    /// <summary>
    /// Runs the program as a new start would, on request folders made in a temporary folder, and keeps
    /// what it prints.
    /// </summary>
    public abstract class Lodging : IDisposable
    {
        protected const String Alias = "ABRD:12345678901_TestDevice01";

        protected readonly String Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sbr2lodge-" + Guid.NewGuid())).FullName;

        protected String Output { get; private set; }

        protected String Errors { get; private set; }

        /// <summary>
        /// Starts the program with these arguments, as a new process would find it.
        /// </summary>
        protected int Run(params String[] args)
        {
            typeof(AS4ClientSingleton).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            StringWriter output = new StringWriter();
            StringWriter errors = new StringWriter();
            TextWriter oldOutput = Console.Out;
            TextWriter oldErrors = Console.Error;
            Console.SetOut(output);
            Console.SetError(errors);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(oldOutput);
                Console.SetError(oldErrors);
                Output = output.ToString();
                Errors = errors.ToString();
            }
        }

        /// <summary>
        /// Lodges the request folder under Root with the profile; options given replace the defaults.
        /// </summary>
        protected int Lodge(String profile, String folder, params String[] options)
        {
            List<String> args = new List<String>(options);
            String[] defaults = { "-exchangeProfile", profile, "-requestFolder", Path.Combine(Root, folder), "-certificateAlias", Alias,
                                  "-ausKeyPassPhrase", "Password1", "-samlFlag", "false", "-vanguardEndpoint", "MOCK" };
            for (int i = 0; i < defaults.Length; i += 2)
            {
                if (!args.Contains(defaults[i]))
                {
                    args.Add(defaults[i]);
                    args.Add(defaults[i + 1]);
                }
            }
            return Run(args.ToArray());
        }

        /// <summary>
        /// Writes text to the file at path under Root, making its folders; returns the full path.
        /// </summary>
        protected String Write(String path, String text)
        {
            String file = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        protected String Read(String path)
        {
            return File.ReadAllText(Path.Combine(Root, path));
        }

        protected void Request(String folder)
        {
            Write(folder + "/request.props", "ActionName=Lodge\nServiceName=ctr.lodge\nProductID=Tests\nTaxYear=2026\n");
        }

        /// <summary>
        /// An SRP data file with its AttachmentProps file, which sorts as the data file does.
        /// </summary>
        protected void SrpPart(String folder, String file, String content, String contentType = "application/xml")
        {
            Write(folder + "/" + file, content);
            Write(folder + "/AttachmentProps/" + file + ".props", "ContentID=" + file + "\nContentType=" + contentType + "\nOriginalFileName=" + file + "\n");
        }

        protected void Bundle(String folder, String contentType = "text/plain", String more = "")
        {
            Write(folder + "/Attachment.props", "ContentID=bundle\nContentType=" + contentType + "\nOriginalFileName=bundle.txt\n" + more);
        }

        /// <summary>
        /// A BBRP record: its data file and, beside it, its props file.
        /// </summary>
        protected void Record(String folder, String file, String content)
        {
            Write(folder + "/BBRPData/" + file, content);
            Write(folder + "/BBRPData/" + file + ".props", "Name=" + file + "\n");
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
