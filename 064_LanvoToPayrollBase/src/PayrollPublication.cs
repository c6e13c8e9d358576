/*
 * Checks and copies the payroll run's output files into configured publication folders. The check
 * helpers turn every exception into false, so callers get a yes/no answer rather than an error.
 * PublishWrittenfiles splits each written file's full path into folder and name, builds the target
 * name with DecorateFileName and copies through PublishFile. All path joining goes through
 * fullFileName, which uses a backslash separator.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PRITANEX.Logger;
using LanvoTo.Bocif;
using LanvoTo.Component;
using LanvoTo.Component.Organization;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.Base
{
    public class PayrollPublication
    {
        public static bool PathExists(string FilePath)
        {
            // DirectoryInfo throws for a null, empty or malformed path; the catch leaves the
            // result false in those cases.
            bool bFoundDir=false;
            try {
                DirectoryInfo dir_info=new DirectoryInfo(FilePath);
                bFoundDir=dir_info.Exists;
            } catch (Exception) {
            }

            return bFoundDir;
        }

        public static bool FileExists(string FilePath, string FileName)
        {
            bool bFound=false;
            // The join runs outside the try, so a null FilePath throws here instead of returning
            // false.
            string fullName=fullFileName(FilePath,FileName);
            try {
                FileInfo file=new FileInfo(fullName);
                bFound=file.Exists;
            } catch (Exception) {
            }

            return bFound;
        }

        public static bool ValidateFileName(string FilePath, string FileName)
        {
            bool bAcceptable=false;
            try {
                // Only the constructor is used: it rejects malformed names without touching the
                // disk, so true means the name parses, not that the file or folder exists.
                FileInfo file=new FileInfo(fullFileName(FilePath,FileName));
                bAcceptable=true;
            } catch (ArgumentException) {
            } catch (Exception) {
            }

            return bAcceptable;
        }

        public static bool ValidateAccessability(string path)
        {
            bool bValid=false;
            // A random name keeps the probe from hitting an existing file; true needs both the
            // write and the delete to succeed, and a failure of either returns false.
            string filename=System.IO.Path.GetRandomFileName();
            try {
                using (System.IO.StreamWriter wr=new System.IO.StreamWriter(fullFileName(path,filename)))
                {
                    wr.WriteLine("ValidateAccessability");
                    wr.WriteLine("---------------------");
                }
                System.IO.File.Delete(fullFileName(path,filename));
                bValid=true;
            } catch  {}
            return bValid;
        }

        public static string DecorateFileName(string filename, bool decorate, DateTime runTime)
        {
            // With decorate set, the run time goes between base name and extension, so 'pay.txt'
            // becomes 'pay_yyyyMMdd-HHmmss.txt' filled in from runTime; the same runTime always
            // gives the same name.
            string result=filename;
            if (decorate) {
                string extension=Path.GetExtension(filename);
                string filenameOnly=Path.GetFileNameWithoutExtension(filename);
                /// include time
                result=string.Format("{0}_{1:yyyyMMdd}-{1:HHmmss}{2}",filenameOnly,runTime,extension);
            }
            return result;
        }

        public static bool PublishWrittenfiles(PayrollBaseOptions Options, string payrollfile, string schemafile, DateTime at)
        {
            bool iResult = true;
            string path;
            string file;
            string fileDecorated;

            // An empty path skips the payroll copy without failing; the schema copy below runs
            // regardless, and iResult turns false if either copy fails.
            if (!payrollfile.Equals("") && Options.Config.IsPublishSalaryActive)
            {
                file=Path.GetFileName(payrollfile);
                // Strips the name and the separator before it: for 'dir\pay.txt' the name has 7
                // characters, so Substring(0, 11-7-1) gives 'dir'. A bare name with no folder
                // gives a negative length and throws.
                path=payrollfile.Substring(0,payrollfile.Length-file.Length-1);
                fileDecorated=DecorateFileName(Options.Config.PublishFileName,Options.Config.DecorateSalaryFile,at);
                if (!PublishFile(path,file,Options.Config.PublishPath,
                            fileDecorated,
                            Options.Config.OverwriteSalaryFile)) {
                    PayrollBase.logger.Error($"Could not publish payroll file to path: '{Options.Config.PublishPath}' with name: '{fileDecorated}'!");
                    iResult=false;
                }
            }

            if (!schemafile.Equals("") && Options.Config.IsPublishScheduleActive)
            {
                file=Path.GetFileName(schemafile);
                path=schemafile.Substring(0,schemafile.Length-file.Length-1);
                fileDecorated=DecorateFileName(Options.Config.PublishFileNameSchedule,Options.Config.DecorateScheduleFile,at);
                if (!PublishFile(path,file,Options.Config.PublishPathSchedule,
                            fileDecorated,Options.Config.OverwriteScheduleFile)) {
                    PayrollBase.logger.Error($"Could not publish schema file to path: '{Options.Config.PublishPathSchedule}' with name: '{fileDecorated}'!");
                    iResult=false;
                }
            }
            return iResult;
        }

        public static bool PublishFile(string fromPath, string fromFile,
                string toPath, string toFile,
                bool bOverwrite)
        {
            bool bFound=false;
            try {
                FileInfo file1=new FileInfo(fullFileName(fromPath,fromFile));
                // With bOverwrite false an existing target makes CopyTo throw, which the catch
                // turns into false, as it does a missing source or folder.
                file1.CopyTo(fullFileName(toPath,toFile),bOverwrite);
                bFound=true;
            } catch (Exception) {
            }

            return bFound;
        }

        public static string fullFileName(string FilePath, string FileName)
        {
            // Avoids a doubled separator: 'out' and 'out\' both give 'out\a.txt' for 'a.txt'.
            if (FilePath.EndsWith("\\")) {
                return FilePath + FileName;
            } else {
                return FilePath + "\\" + FileName;
            }
        }
    }
}
