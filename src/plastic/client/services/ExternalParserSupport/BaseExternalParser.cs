/*
 * Turns source text into a tree by running an external parser through temporary files. Parse(code,
 * encoding) writes the code to a temp file and calls ObtainDescriptorFromFile, which has the
 * runner write a descriptor file. ReadDescriptorFromFile turns that file into a FileDescriptor,
 * and the subclass's abstract Parse(code, descriptor) builds the TreeNode from it. The runner in
 * mParserRunner must be assigned and set up with InitRunner before parsing; EndRunner shuts it
 * down and clears the field. Every temporary file is deleted in a finally block, so cleanup also
 * happens when parsing fails.
 */
using System.IO;
using System.Text;

using Codice.Client.Common;
using Codice.LogWrapper;
using Codice.Tree;
using Codice.Utils;

namespace Codice.CM.SemanticMerge
{
    public abstract class BaseExternalParser : IExternalParser, IParser
    {
        /// <summary>
        /// Subclasses build the final tree here; the other two Parse overloads end up in this one
        /// once they have a descriptor.
        /// </summary>
        public abstract TreeNode Parse(string code, FileDescriptor descriptor);

        public TreeNode Parse(string code)
        {
            return Parse(code, EncodingManager.DefaultEncoding);
        }

        public TreeNode Parse(string code, Encoding encoding)
        {
            // Passes this instance so the static helper can call back into
            // ObtainDescriptorFromFile after writing the code to disk.
            FileDescriptor descriptor = ObtainDescriptor(
                code, encoding, this);

            return Parse(code, descriptor);
        }

        public FileDescriptor ObtainDescriptorFromFile(string codeFile, Encoding encoding)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.External_ObtainDescriptor);

            mLog.DebugFormat("Obtaining the descriptor file from the source file \"{0}\"", codeFile);

            string descriptorFile = null;

            FileDescriptor descriptor = null;

            try
            {
                // The runner writes its YAML output to this fresh .tree path, and any error text
                // to the same path plus .error.
                descriptorFile = TmpFSHelper.GetTmpFilePathWithExtension(DESCRIPTOR_FILE_EXT);

                bool succeed = mParserRunner.SendFileToParse(codeFile, encoding, descriptorFile);

                // A false result means there is no descriptor to read; the finally block still
                // removes both output files.
                if (!succeed)
                    throw new ExternalParserException(PARSING_DESCRIPTOR_ERROR);

                descriptor = ReadDescriptorFromFile(descriptorFile);
            }
            finally
            {
                // The .error file may never have been created; both deletions run on success and
                // on failure.
                TmpFSHelper.DeleteTmpFile(descriptorFile);
                TmpFSHelper.DeleteTmpFile(descriptorFile + ERRORS_FILE_EXT);
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.External_ObtainDescriptor);
            }

            return descriptor;
        }

        public FileDescriptor ReadDescriptorFromFile(string descriptorFile)
        {
            // A missing descriptor is fatal, but a missing errors file is not, since
            // ReadDescriptorFile returns null for it.
            if (!File.Exists(descriptorFile))
                throw new ExternalParserException(NOT_FOUND_DESCRIPTOR_ERROR);

            string descriptor = ReadDescriptorFile(descriptorFile);

            string errorsFile = descriptorFile + ERRORS_FILE_EXT;

            string errors = ReadDescriptorFile(errorsFile);

            // This builder's descriptor is not parsed as YAML; the raw text, the error text and
            // the literal "{" go straight to a separate FileDescriptor constructor, and the debug
            // log below is skipped.
            if (this is JDTSyntaxTreeBuilder)
            {
                return new FileDescriptor(descriptor, errors, "{");
            }

            if (mIsParserLogEnabled)
                mLog.DebugFormat("DescriptorFile:\n{0}", descriptor);

            // For the YAML path, parsing errors come from the descriptor's own parsingError
            // entries.
            return YamlTreeDescriptorParser.Get().ParseDescriptor(descriptor);
        }

        public void InitRunner(ParserRunnerInfo runnerInfo)
        {
            // The timer is stopped in finally, so a failing Init still ends its timing.
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.External_ParserRunnerInitialization);

            try
            {
                mParserRunner.Init(runnerInfo);
            }
            finally
            {
                SemanticTimer.Get().StopTimer(SemanticTimer.Type.External_ParserRunnerInitialization);
            }
        }

        public void EndRunner()
        {
            // A repeated call returns here, so calling EndRunner twice has no further effect.
            if (mParserRunner == null)
                return;

            mParserRunner.End();

            // Once cleared, parsing again needs a new runner assigned and initialised.
            mParserRunner = null;
        }

        public static bool IsExternalParser(IParser parser)
        {
            // The test is against the interface, so parsers that implement IExternalParser without
            // this base class also count.
            return parser is IExternalParser;
        }

        static FileDescriptor ObtainDescriptor(
            string code,
            Encoding encoding,
            IExternalParser externalParser)
        {
            string codeFile = null;

            try
            {
                codeFile = TmpFSHelper.GetTmpFilePath();

                // The code is written in the caller's encoding, and the same encoding is passed on
                // so the runner reads the file the same way.
                File.WriteAllText(codeFile, code, encoding);

                return externalParser.ObtainDescriptorFromFile(codeFile, encoding);
            }
            finally
            {
                // The temp source file is removed whether or not the descriptor could be obtained.
                TmpFSHelper.DeleteTmpFile(codeFile);
            }
        }

        static string ReadDescriptorFile(string file)
        {
            // Returns null instead of throwing for an empty path or a missing file; the caller
            // relies on this for the optional errors file.
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;

            // Descriptor and error files are always read as UTF-8, whatever encoding the source
            // used.
            return File.ReadAllText(file, Encoding.UTF8);
        }

        internal bool mIsParserLogEnabled;

        internal IParserRunner mParserRunner;

        protected BaseExternalParser() { }

        const string DESCRIPTOR_FILE_EXT = ".tree";
        const string ERRORS_FILE_EXT = ".error";

        const string PARSING_DESCRIPTOR_ERROR = "There was a problem parsing the source file.";
        const string NOT_FOUND_DESCRIPTOR_ERROR = "Descriptor file not found.";

        static ILog mLog = LogManager.GetLogger("ExternalParser");
    }
}
