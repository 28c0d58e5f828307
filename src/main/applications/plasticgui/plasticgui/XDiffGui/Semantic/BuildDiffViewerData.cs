/*
 * Writes two text blocks to new temporary files with the given extension and wraps them as the
 * left and right sides of a DiffViewerData. Build gets both paths, writes each block in the
 * platform default encoding, then fills in the paths, symbolic names and extension. Both delete
 * flags are set to true, so the files are marked for deletion by whatever consumes the data.
 */
using System.Text;
using System.IO;

using Codice.CM.SemanticMerge;
using Codice.CM.Client.Differences.Graphic;

namespace XDiffGui.Semantic
{
    static class BuildDiffViewerData
    {
        internal static DiffViewerData Build(
            string leftSimbolicName,string leftBlock,
            string rightSimbolicName, string rightBlock,string extension)
        {
            string diffLeftFile=TmpFSHelper.GetTmpFilePathWithExtension(extension);
            string diffRightFile=TmpFSHelper.GetTmpFilePathWithExtension(extension);

            WriteFile(diffLeftFile,leftBlock,Encoding.Default);
            WriteFile(diffRightFile,rightBlock,Encoding.Default);

            DiffViewerData result=new DiffViewerData();

            result.Extension=extension;

            result.Left.File=diffLeftFile;
            result.Left.SymbolicName=leftSimbolicName;
            
            result.Right.File=diffRightFile;
            result.Right.SymbolicName=rightSimbolicName;

            result.DeleteLeftFile=true;
            result.DeleteRightFile=true;

            return result;
        }

        static void WriteFile(
            string fileName,
            string content,
            Encoding encoding)
        {
            StreamWriter sw=null;
            try
            {
                // The finally block closes the writer, and closing the writer also closes the
                // stream from File.OpenWrite, even when Write throws.
                sw=new StreamWriter(File.OpenWrite(fileName),encoding);

                sw.Write(content);
            }
            finally
            {
                if (sw!=null)
                    sw.Close();
            }
        }
    }
}
