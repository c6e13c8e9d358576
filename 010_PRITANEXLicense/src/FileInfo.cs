/*
 * Carries the version, product name and module name of a license file and prints them on the
 * console.
 */
using System;

namespace PRITANEX.License
{
    [Serializable]
    public class FileInfo
    {
        private TSVersion fileVersion;
        private String    productName;
        private String    moduleName;

        public FileInfo()
        {
        }

        public void ShowInfo()
        {
            // FileVersion must be set first, because the constructor leaves it null and ToString
            // is called on it.
            Console.WriteLine("FileVersion: {0}", fileVersion.ToString());
            Console.WriteLine("ProductName: {0}", productName);
            Console.WriteLine("ModuleName: {0}", moduleName);
        }

        public TSVersion FileVersion
        {
            get { return fileVersion; }
            set { fileVersion = value; }
        }

        public String ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public String ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }
    }
}
