using System;

using System.Collections.Generic;




namespace PRITANEX.Logger

{
    /// <summary>

    /// Used to add the names of the used loggers to AssemblyInfo.cs.

    /// </summary>

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]

    public class RegisterAttribute : Attribute

    {

        /// <summary>

        /// Name of the logger.

        /// </summary>

        private string name;



        /// <summary>

        /// Marks the logger as registered.

        /// </summary>

        /// <param name="name">Name of the logger.</param>

        public RegisterAttribute(string name)

        {

            this.name = name;

        }



        /// <summary>

        /// Retrieves the registered logger names from an assembly.

        /// </summary>

        /// <param name="assembly">Assembly to retrieve logger names from.</param>

        /// <returns>

        /// Registered logger names.

        /// </returns>

        public static string[] FromAssembly(System.Reflection.Assembly assembly)

        {

            // With AllowMultiple each Register attribute adds one name; duplicates are kept, and
            // an assembly with none gives an empty array.
            List<string> names = new List<string>();



            // Passing false means only attributes declared on this assembly are returned; the flag
            // has no effect on assembly-level lookups.
            foreach (RegisterAttribute ra in assembly.GetCustomAttributes(typeof(RegisterAttribute), false))

            {

                names.Add(ra.name);

            }



            return names.ToArray();

        }



        /// <summary>

        /// Returns the name of the logger.

        /// </summary>

        /// <returns>

        /// Name of the logger.

        /// </returns>

        public override string ToString()

        {

            // Returns the raw name, which is null if the attribute was given null.
            return name;

        }

    }

}
