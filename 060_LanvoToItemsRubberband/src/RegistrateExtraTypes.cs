/*
 * Registers each given type both with the QualifiedTypeNames lookup and with the collection
 * returned by ResourceCollection.Create().
 */
using System;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Items.Rubberband
{
    public class RegistrateExtraTypes
    {
        public static void Registrate(params Type[] extraTypes)
        {
            var resourceCollection = ResourceCollection.Create();

            foreach (Type t in extraTypes)
            {
                QualifiedTypeNames.Add(t);
                resourceCollection.Add(t);
            }
        }
    }
}
