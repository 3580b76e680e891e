/*
 * Builds a name-to-number table from EquipmentTypes once, then maps strings to their codes and
 * falls back to OTHER.
 */
using System.Collections.Generic;
using System;

namespace DravoRix
{
    /// <summary>
    /// Converter for str to EquipmentTypes.
    /// </summary>
    public static class EquipmentTypesConverter
    {
        static Dictionary<string,int> m_TypeDic;
        static EquipmentTypesConverter()
        {
            m_TypeDic = new Dictionary<string, int>();
            foreach (EquipmentTypes type in Enum.GetValues(typeof(EquipmentTypes)))
            {
                // Keys are the member names exactly as written, such as "_3GLASSES", and Add
                // throws if a name repeats.
                m_TypeDic.Add(type.ToString(), (int)type);
            }
            m_TypeDic.Add("3GLASSES", (int)EquipmentTypes._3GLASSES);
        }
        public static int GetTypeNumber(string str)
        {
            // The lookup is case-sensitive: "PICO" gives 3 but "pico" gives 100, and a null str
            // throws.
            if (m_TypeDic.ContainsKey(str))
            {
                return m_TypeDic[str];
            }
            else
            {
                return (int)EquipmentTypes.OTHER;
            }
        }
    }

}//namespace DravoRix
