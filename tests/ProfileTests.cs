/*
 * xUnit tests of the stored profile model and the G90proX packet layout: ProfileRaw comparison and
 * cloning, the factory default packet, the byte offsets of its fields, macro button encoding, the
 * sync packet, and the LiteDB save, update and delete cycle. Each test takes its data from
 * DefaultProfile.Raw and expects a fresh array on every read, so changes made in one step never
 * leak into the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbetor.Database;
using Galbetor.Module.G90proX;
using Galbetor.Module.G90proX.Protocol;
using Galbetor.Module.G90proX.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.Macro;
using LiteDB;
using Xunit;

public class ProfileTests
{
    /// <summary>
    /// Builds a stored profile holding a factory packet and the given macros in order; Stored()
    /// gives an empty macro list, not null.
    /// </summary>
    private static ProfileRaw Stored(params byte[][] macros) => new ProfileRaw() { ProfileRawPacket = DefaultProfile.Raw, ProfileMacroData = macros.ToList() };

    [Fact]
    public void CompareWithIgnoresByte104AndMacroOrder()
    {
        var Device = DefaultProfile.Raw;
        // Byte 104 differs between stored and device here, yet the comparisons below must still
        // report equal.
        Device[104] = 7;
        // The macros {2,9},{1,8} must match {1,8},{2,9}, so their order is ignored.
        Assert.True(Stored(new byte[] { 2, 9 }, new byte[] { 1, 8 }).CompareWith(Device, new List<byte[]> { new byte[] { 1, 8 }, new byte[] { 2, 9 } }));
        // Null stored macros must equal an empty device list.
        Assert.True(new ProfileRaw() { ProfileRawPacket = DefaultProfile.Raw }.CompareWith(Device, new List<byte[]>()));
    }

    [Fact]
    public void CompareWithSeesAChangedByteOrMacroCount()
    {
        var Device = DefaultProfile.Raw;
        // The factory value of byte 0 is 3, so setting it to 1 is a real difference.
        Device[0] = 1;
        Assert.False(Stored().CompareWith(Device, new List<byte[]>()));
        // One device macro against none stored: the count differs.
        Assert.False(Stored().CompareWith(DefaultProfile.Raw, new List<byte[]> { new byte[] { 1 } }));
        // Same count but one macro byte differs, 8 against 9.
        Assert.False(Stored(new byte[] { 1, 8 }).CompareWith(DefaultProfile.Raw, new List<byte[]> { new byte[] { 1, 9 } }));
    }

    [Fact]
    public void CloneSharesNoBuffers()
    {
        var Profile = Stored(new byte[] { 1, 8 });
        var Copy = (ProfileRaw)Profile.Clone();
        // Writing into the copy's packet and first macro must leave the original's 3 and 8
        // untouched, so Clone copies the packet and each macro array.
        Copy.ProfileRawPacket[0] = 0;
        Copy.ProfileMacroData[0][1] = 0;
        Assert.Equal(3, Profile.ProfileRawPacket[0]);
        Assert.Equal(8, Profile.ProfileMacroData[0][1]);
        // A null macro list stays null in the clone.
        Assert.Null(((ProfileRaw)new ProfileRaw() { ProfileRawPacket = DefaultProfile.Raw }.Clone()).ProfileMacroData);
    }

    [Fact]
    public void DefaultProfileIsAFreshFactoryPacket()
    {
        var Raw = DefaultProfile.Raw;
        // Spoiling this array must not change the next read below.
        Raw[0] = 0;
        var Packet = new ProfilePacket(DefaultProfile.Raw);
        Assert.Equal(ProfilePacket.Size, Packet.Raw.Length);
        // Factory defaults: report rate 3, four DPI levels, active index 0.
        Assert.Equal((3, 4, 0), (Packet.ReportRate, Packet.DPILevel, Packet.DPIActiveIndex));
        Assert.Equal(new[] { 800, 1600, 3200, 6400 }, Enumerable.Range(0, 4).Select(i => Packet.GetDPI(i).X));
        Assert.Equal("00FFFFFF000000", Packet.LightingData);
        Assert.Equal(MouseButtonAction.DPIDown, ((MouseButtonAction)ProfilePacket.ToAction(Packet.GetButton(6))).Scancode);
    }

    [Fact]
    public void PacketFieldsStandAtTheirOffsets()
    {
        // Starting from zeros, every nonzero byte checked below comes from the setters.
        var Packet = new ProfilePacket(new byte[ProfilePacket.Size]) { ReportRate = 2, DPILevel = 3, DPIActiveIndex = 1, Effect = 1 };
        Packet.SetDPI(1, 0x1234, 0x0320);
        Packet.SetColor(1, 10, 20, 30);
        Packet.SetButton(6, ProfilePacket.ToButton(MouseActionTable.VolUp, 6));
        Assert.Equal(new byte[] { 2, 3, 1 }, Packet.Raw.Take(3));
        // Each DPI level takes four bytes from byte 3, x then y as little-endian 16-bit values:
        // level 1 sits at 3 + 4×1 = 7, and 0x1234 is stored as 34 12.
        Assert.Equal(new byte[] { 0x34, 0x12, 0x20, 0x03 }, Packet.Raw.Skip(7).Take(4));
        Assert.Equal((0x1234, 0x0320), Packet.GetDPI(1));
        // The lighting data fills the seven bytes from 19, as the hex string below shows, so color
        // 1 starts at 23.
        Assert.Equal(new byte[] { 10, 20, 30 }, Packet.Raw.Skip(23).Take(3));
        // Buttons take four bytes each from byte 26, so button 6 starts at 26 + 4×6 = 50.
        Assert.Equal(new byte[] { 2, 0xE9, 0, 0 }, Packet.Raw.Skip(50).Take(4));
        // With no macro bytes passed, KeyData is just the button's four bytes in hex.
        Assert.Equal("02E90000", Packet.KeyData(6, null));
        Assert.Equal(0xE9, ((MediaButtonAction)ProfilePacket.ToAction(Packet.GetButton(6))).Usage);
        Packet.SetLightingData("02010203040506");
        Assert.Equal(new byte[] { 2, 1, 2, 3, 4, 5, 6 }, Packet.Raw.Skip(19).Take(7));
    }

    [Fact]
    public void MacroButtonCarriesItsIndexAndBytes()
    {
        var Packet = new ProfilePacket(DefaultProfile.Raw);
        Packet.SetButton(3, ProfilePacket.ToButton(new MacroAction("m", new byte[] { 0xAB }), 3));
        // The expected string is the four button bytes followed by the macro byte AB.
        Assert.Equal("03030000AB", Packet.KeyData(3, new byte[] { 0xAB }));
        Assert.IsType<MacroAction>(ProfilePacket.ToAction(Packet.GetButton(3)));
    }

    [Fact]
    public void SyncPacketHoldsTheDeviceProfile()
    {
        var Data = DefaultProfile.Raw;
        var Macros = new List<byte[]> { new byte[] { 2, 1 } };
        var Sync = new SyncPacket(new PrimitiveDevice() { ModelName = "G90proX" }, Data, Macros);
        // Assert.Same checks that the sync packet keeps the passed packet and macro list
        // themselves, not copies.
        Assert.Same(Data, Sync.Profiles[0].ProfileRawPacket);
        Assert.Same(Macros, Sync.Profiles[0].ProfileMacroData);
    }

    [Fact]
    public void BaseModelSavesItselfInLiteDB()
    {
        var File = Path.GetTempFileName();
        using (var Database = new LiteDatabase(File))
        {
            var Profiles = Database.GetCollection<ProfileRaw>();
            var Profile = Stored();
            // Binds the profile to the collection so that Upsert, Updata and Delete below have
            // somewhere to write.
            BaseModel.EnableOpeartion(Profiles, Profile);
            Profile.Upsert();
            // Upsert must assign an Id, which FindById then uses.
            Assert.NotNull(Profile.Id);
            Profile.ProfileName = "renamed";
            Profile.Updata();
            Assert.Equal("renamed", Profiles.FindById(Profile.Id).ProfileName);
            Profile.Delete();
            Assert.Equal(0, Profiles.Count());
        }
        // Deleted only after the using block has disposed the database, since LiteDB keeps the
        // file open until then.
        System.IO.File.Delete(File);
    }
}
