// Stand-in for the outside library Thinktecture WSCF (Thinktecture.Tools.Web.Services.CodeGeneration),
// which no package registry serves: one generated source file.
namespace Thinktecture.Tools.Web.Services.CodeGeneration
{
    public class GeneratedSourceFile
    {
        public GeneratedSourceFile(string fileName, string sourceCode)
        {
            FileName = fileName;
            SourceCode = sourceCode;
        }

        public string FileName { get; private set; }
        public string SourceCode { get; private set; }
    }
}
