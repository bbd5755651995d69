/*
 * Holds a named device profile as a raw packet plus a list of macro byte arrays, and compares it
 * with freshly read data. Equals checks only the packet bytes. CompareWith also checks the macros
 * regardless of their order, and returns false on any difference or error. Clone makes a deep
 * copy.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galbetor.Module.G90proX
{
    public class ProfileRaw : Database.BaseModel, ICloneable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public string ProfileName { get; set; }
        public byte[] ProfileRawPacket { get; set; }
        public List<byte[]> ProfileMacroData { get; set; }
        public ProfileRaw() : base()
        {

        }
        /// <summary>
        /// Ignores ProfileName and ProfileMacroData, so two profiles match when their packet bytes
        /// match element by element.
        /// </summary>
        public bool Equals(ProfileRaw other)
        {
            if(ProfileRawPacket.SequenceEqual(other.ProfileRawPacket))
            {
                return true;
            }
            return false;
        }
        /// <returns> false for internal change</returns>
        internal bool CompareWith(byte[] profile_base, List<byte[]> macros)
        {
            // Overwrites byte 104 of the stored packet with the incoming value first, so that byte
            // never causes a mismatch; the stored packet stays changed even when the method
            // returns false.
            ProfileRawPacket[104] = profile_base[104];
            if (ProfileRawPacket.SequenceEqual(profile_base))
            {
                try
                {
                    if (ProfileMacroData == null) ProfileMacroData = new List<byte[]>();
                    if (ProfileMacroData.Count != macros.Count) return false;
                    // Both lists are sorted in place by first byte, so macros given in another
                    // order still match; the caller's list is reordered too.
                    ProfileMacroData.Sort((l, r) => l[0] - r[0]);
                    macros.Sort((l,r) => l[0] - r[0]);
                    int i = 0;
                    foreach (var item in ProfileMacroData)
                    {
                        if (!item.SequenceEqual(macros[i])) return false;
                        i++;
                    }
                    return true;
                }
                catch (Exception)
                {
                    // An empty macro array (no index 0) or a null macros list ends up here.
                    return false;
                }
            }
            else
            {
                Logger.Trace("G90proX Profile is change");
                return false;
            }
        }

        public object Clone()
        {
            // Each macro array is copied, so the clone shares no buffers with this profile. A null
            // macro list stays null in the copy.
            return new ProfileRaw()
            {
                ProfileName = ProfileName,
                ProfileRawPacket = ProfileRawPacket.Clone() as byte[],
                ProfileMacroData = ProfileMacroData == null ? null : (from item in ProfileMacroData
                                   select item.Clone() as byte[]).ToList(),
            };
        }
    }
}
