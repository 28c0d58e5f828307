// Stand-in for the product's external parsers (javaparser.jar, cplusplusparser.jar, phpparser.exe):
// "shell <flagfile>" creates the flag file, then reads source path, encoding and descriptor path per
// file on stdin, writes the descriptor and answers OK; "end" stops it. Asked "-version" as the Java
// virtual machine of the Java runners, it hands on to the Java on the machine.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ExternalParser
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "-version")
                return RunJavaVersion();

            int shell = Array.IndexOf(args, "shell");
            if (shell == -1 || shell + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: ExternalParser [-jar <parser>] shell <flagfile>");
                return 1;
            }

            bool isJavaParser = Array.Exists(args, arg => arg.EndsWith(JAVA_PARSER, StringComparison.Ordinal));

            File.WriteAllText(args[shell + 1], string.Empty);

            string sourceFile;
            while ((sourceFile = Console.ReadLine()) != null && sourceFile != "end")
            {
                string encoding = Console.ReadLine();
                string descriptorFile = Console.ReadLine();

                Console.WriteLine(Parse(sourceFile, encoding, descriptorFile, isJavaParser) ? "OK" : "KO");
                Console.Out.Flush();
            }

            return 0;
        }

        static bool Parse(string sourceFile, string encoding, string descriptorFile, bool isJavaParser)
        {
            try
            {
                string code = File.ReadAllText(sourceFile, Encoding.GetEncoding(encoding));

                string descriptor = isJavaParser ?
                    DescriptorWriter.ToText(code, DeclarationScanner.Scan(code)) :
                    DescriptorWriter.ToYaml(code, DeclarationScanner.Scan(code));

                File.WriteAllText(descriptorFile, descriptor, new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return false;
            }
        }

        static int RunJavaVersion()
        {
            ProcessStartInfo info = new ProcessStartInfo("java", "-version");
            info.RedirectStandardError = true;
            info.UseShellExecute = false;

            using (Process java = Process.Start(info))
            {
                Console.Error.Write(java.StandardError.ReadToEnd());
                java.WaitForExit();
                return java.ExitCode;
            }
        }

        const string JAVA_PARSER = "javaparser.jar";
    }
}
