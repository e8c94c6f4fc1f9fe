/*
 * Checks the lookups the model builds over the loaded character, trial and upgrade data, and how
 * the save stores and reads back skins, upgrade levels and posts. Each test boots to the menu
 * first, then calls the managers directly and inspects PlayerDataManager's SaveData or the save
 * file written to disk.
 */
using System.IO;
using System.Linq;
using Characters;
using Lanretor.Data;
using UnityEngine;
using Xunit;

/// <summary>The model's lookups and the save file, on the data the scenes load (src/Resources).</summary>
public class ModelTests : GameTest
{
    /// <summary>
    /// Looked up on each access, so it always returns the instance created by the latest boot.
    /// </summary>
    static PlayerDataManager Players => PlayerDataManager.Instance;

    [Fact]
    public void J25_SkinIndexMapper_MapsEachSkinToItsPlaceInTheCharactersList()
    {
        BootToMenu();
        SkinIndexMapper mapper = Players._skinIndexMapper;
        foreach (CharacterData character in GameDataManager.Instance.CharacterList.GetAll())
        {
            // Skin indexes are shorts equal to each skin's position in the character's skin list,
            // and they are checked both ways for every character. Unknown keys give -1 in one
            // direction and null in the other, as does index 99, which lies past the end of the
            // list.
            for (short i = 0; i < character.skins.Count; i++)
            {
                Assert.Equal(i, mapper.GetSkinIndexForSkinKey(character.key, character.skins[i].key));
                Assert.Equal(character.skins[i].key, mapper.GetSkinKeyForSkinIndex(character.key, i));
            }
        }
        Assert.Equal(-1, mapper.GetSkinIndexForSkinKey("otter", "nosuchskin"));
        Assert.Equal(-1, mapper.GetSkinIndexForSkinKey("nosuchcharacter", "cap"));
        Assert.Null(mapper.GetSkinKeyForSkinIndex("otter", 99));
        Assert.Null(mapper.GetSkinKeyForSkinIndex("nosuchcharacter", 0));

        // The save keeps skins by slot: an unlocked or equipped skin reads back by key, an unknown one is refused.
        Players.AddAccessoryKey("default", "shades", UnlockMethod.Gachapon);
        Players.AddAccessoryKey("default", "nosuchskin", UnlockMethod.Gachapon);
        // Sk stores slot numbers: shades is slot 2 of default. The unknown skin added after it
        // leaves no entry.
        Assert.Equal(new short[] { 2 }, Players.SaveData.CharInfoList.First(c => c.Id == "default").Sk);
        Assert.True(Players.CharacterSkinUnlocked("default", "shades"));
        Assert.False(Players.CharacterSkinUnlocked("default", "cap"));
        Players.SetEquippedAccessoryForCharacterKey("default", "shades");
        Assert.Equal("shades", Players.GetEquippedAccessoryForCharacterKey("default"));
        // Equipping an unknown skin makes the equipped skin read back as default rather than
        // staying on shades.
        Players.SetEquippedAccessoryForCharacterKey("default", "nosuchskin");
        Assert.Equal("default", Players.GetEquippedAccessoryForCharacterKey("default"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J25_CharacterList_FindsCharactersByKeyPositionAndPack()
    {
        BootToMenu();
        CharacterList list = GameDataManager.Instance.CharacterList;
        Assert.Equal("beaver", list.CharacterDataForKey("beaver").key);
        Assert.Null(list.CharacterDataForKey("nosuchcharacter"));
        // duck sits at index 3. Packs return their characters in list order, and an unknown or
        // empty pack name gives null, not an empty list.
        Assert.Equal(3, list.IndexForCharacter("duck"));
        Assert.Equal(-1, list.IndexForCharacter("nosuchcharacter"));
        Assert.Equal(new[] { "otter", "beaver" }, list.CharactersForPack("pack1").Select(c => c.key));
        Assert.Equal(new[] { "duck", "frog" }, list.CharactersForPack("pack2").Select(c => c.key));
        Assert.Null(list.CharactersForPack("nosuchpack"));
        Assert.Null(list.CharactersForPack(""));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J27_NextTrialCharacter_IsTheFirstNotOwnedInListOrder()
    {
        BootToMenu();
        TrialCharacterList trials = GameDataManager.Instance.TrialCharacters;
        // bear comes first. Owning bear moves the next trial to frog, and once both are owned
        // there is no trial character left.
        Assert.Equal("bear", trials.NextTrialCharacter().characterKey);
        Players.SetCharacterPurchased("bear", true, UnlockMethod.SinglePurchase);
        Assert.Equal("frog", trials.NextTrialCharacter().characterKey);
        Players.SetCharacterPurchased("frog", true, UnlockMethod.SinglePurchase);
        Assert.Null(trials.NextTrialCharacter());
        Assert.Empty(Errors);
    }

    [Fact]
    public void J33_UpgradesData_EachUpgradeKeyReadsItsOwnLevel()
    {
        BootToMenu();
        RivrDataManager rivr = RivrDataManager.Instance;
        // Each upgrade gets a different amount, 1 to 5, so a key that read another upgrade's level
        // would show the wrong number. An unknown key reads 0.
        rivr.AddThemeProgressForKey("otter", 1);
        rivr.AddCameraProgressForKey("otter", 2);
        rivr.AddStickersProgressForKey("otter", 3);
        rivr.AddWritersProgressForKey("otter", 4);
        rivr.AddAccountProgressForKey("otter", 5);
        UpgradesData upgrades = Players.SaveData.RivrDic["otter"].U;
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { "thm", "cmr", "stk", "wrt", "act" }.Select(upgrades.GetUpgradesValueForKey));
        Assert.Equal(0, upgrades.GetUpgradesValueForKey("nosuchupgrade"));
        // Every upgrade the data offers has its own level, and one at its cap can no longer be bought.
        foreach (RivrUpgradeData upgrade in rivr.rivrUpgradeList.GetRivrUpgradeList())
        {
            // A fresh character can buy every listed upgrade. Raising beaver's theme from 0 by the
            // theme's max level puts it at the cap, after which it cannot be upgraded.
            Assert.True(rivr.CanUpgradeRivrUpgradeWith("beaver", upgrade.upgradeKey), upgrade.upgradeKey);
        }
        Assert.Equal(0, Players.SaveData.RivrDic["beaver"].U.GetUpgradesValueForKey("thm"));
        rivr.AddThemeProgressForKey("beaver", rivr.rivrUpgradeList.GetUpgradeDataForKey("thm").maxLevel);
        Assert.False(rivr.CanUpgradeRivrUpgradeWith("beaver", "thm"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void J18_RivrPost_RoundTripsThroughTheSaveFile()
    {
        BootToMenu();
        RivrPost post = RivrDataManager.Instance.AddRivrPost("otter", "shot1");

        // The file name is save plus the sync slot number, under the persistent data path. Reading
        // the file checks what reached the disk, not the save in memory.
        string file = Path.Combine(Application.persistentDataPath, "save" + Lanretor.PlayFab.PlayFabSyncManager.Instance.saveDataSlot + ".json");
        PlayerData saved = (PlayerData)DataManager.Instance.FromJson(File.ReadAllText(file));
        RivrPost read = Assert.Single(saved.LocalSettings.GetRivrPostListForKey("otter"));
        Assert.Equal(post.GetDate(), read.GetDate());
        Assert.Equal("shot1", read.img);
        Assert.Equal(post.msg, read.msg);
        Assert.False(read.isIntro);
        // The post carries three like entries. They are compared sorted by key so only their
        // contents must match, not their order, and comments must match by name and message keys.
        Assert.Equal(3, read.lks.Count);
        Assert.Equal(post.lks.OrderBy(l => l.Key), read.lks.OrderBy(l => l.Key));
        Assert.Equal(post.cmts.Select(c => (c.nameKey, c.messageKey)), read.cmts.Select(c => (c.nameKey, c.messageKey)));
        // Another character's post list reads back empty rather than null.
        Assert.Empty(saved.LocalSettings.GetRivrPostListForKey("beaver"));
        Assert.Empty(Errors);
    }
}
