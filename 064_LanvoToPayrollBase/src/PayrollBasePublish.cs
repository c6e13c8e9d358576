/*
 * Copies a finished salary file and schedule file to the publish folders named in a
 * PayrollBaseConfig. The config and a run time are fixed in the constructor. Publish builds each
 * target path from a folder and a file name, optionally stamps the name with that run time,
 * creates the folder if it is missing and then copies the file.
 */
using System.IO;
using System;

namespace LanvoTo.Payroll.Base
{
    public class PayrollBasePublish
    {
        private PayrollBaseConfig payrollConfig;
        /// <summary>
        /// Both target names share this value, so the salary and schedule files from one instance
        /// carry the same stamp.
        /// </summary>
        private DateTime runtTime;

        public PayrollBasePublish(PayrollBaseConfig payrollConfig, DateTime runTime)
        {
            this.payrollConfig = payrollConfig;
            this.runtTime = runTime;
        }

        private string CreateFileNameSalary()
        {
            return CreateFileName(payrollConfig.PublishFileName, payrollConfig.IsDecorateSalaryFileActive, runtTime);
        }

        private string CreateFileNameSchedule()
        {
            return CreateFileName(payrollConfig.PublishFileNameSchedule, payrollConfig.IsDecorateScheduleFileActive, runtTime);
        }

        /// <summary>
        /// With decorate off, the name comes back as given. With it on, the stamp goes before the
        /// extension: "pay.csv" becomes "pay" plus an eight-digit date, a dash, a six-digit time
        /// and ".csv". A name without an extension gets the stamp at its end. Any directory part of
        /// filename is dropped.
        /// </summary>
        private string CreateFileName(string filename, bool decorate, DateTime runTime)
        {
            string newFileName = filename;
            if (decorate)
            {
                string extension = Path.GetExtension(filename);
                string filenameNoExtension = Path.GetFileNameWithoutExtension(filename);
                string decoration = String.Format("{0:yyyyMMdd}-{0:HHmmss}", runTime);
                newFileName = String.Format("{0}{1}{2}", filenameNoExtension, decoration, extension);
            }
            return newFileName;
        }

        private string CreateFullFileNameSalary()
        {
            return Path.Combine(payrollConfig.PublishPath, CreateFileNameSalary());
        }

        private string CreateFullFileNameSchedule()
        {
            return Path.Combine(payrollConfig.PublishPathSchedule, CreateFileNameSchedule());
        }

        /// <summary>
        /// Each file is skipped when its source path is null or empty or its publish flag is off.
        /// Salary is copied first, so a failing salary copy, such as an existing target with
        /// overwrite off, stops the method before the schedule file is copied.
        /// </summary>
        public void Publish(string fullFileNameSalary, string fullFileNameSchedule)
        {
            if (!String.IsNullOrEmpty(fullFileNameSalary) && payrollConfig.IsPublishSalaryActive)
            {
                string newSalaryFullFileName = CreateFullFileNameSalary();
                if(!Directory.Exists(Path.GetDirectoryName(newSalaryFullFileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(newSalaryFullFileName));
                }
                File.Copy(fullFileNameSalary, newSalaryFullFileName, payrollConfig.IsOverwriteSalaryFileActive);
            }
            if(!String.IsNullOrEmpty(fullFileNameSchedule) && payrollConfig.IsPublishScheduleActive)
            {
                string newScheduleFullFileName = CreateFullFileNameSchedule();
                if (!Directory.Exists(Path.GetDirectoryName(newScheduleFullFileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(newScheduleFullFileName));
                }
                File.Copy(fullFileNameSchedule, newScheduleFullFileName, payrollConfig.IsOverwriteScheduleFileActive);
            }
        }
    }
}
