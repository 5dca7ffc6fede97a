/*
 * Runs the example's Main once with the console captured and checks that expected fragments appear
 * in that output. The checks are grouped as loot and refusals, the prompt panel, the achievement,
 * the quest and save loading. Each case is a substring search, so the order between cases is not
 * checked. A separate fact reads key 0 from a new SaveRegister and checks that it gives 0 and
 * writes nothing.
 */
using System;
using System.IO;
using ElleLia.Core.Save.Logic;
using Example;
using Xunit;

namespace Tests;

public class HuntingTests
{
    /// <summary>
    /// Initialized once when the class is first used, so Main runs a single time and every case
    /// searches the same output; the console stays redirected afterwards.
    /// </summary>
    private static readonly string _output = Run();

    private static string Run()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Program.Main();
        return output.ToString();
    }

    [Theory]
    [InlineData("knife category: Knife; skinnable: Deer, skin items: Hide, Meat")]
    [InlineData("refused, alive: True")]
    [InlineData("[prompt] empty hand, requirement: Requires Knife; refused: True")]
    [InlineData("[prompt] axe in hand, requirement: Requires Knife; refused: True")]
    [InlineData("blood BloodSpray at (2.6, 2.45, 1), scale (0.2, 0.2, 0.2)\nblood BloodDrip at (2, 2.05, 1.3), scale (0.2, 0.2, 0.2)\nblood BloodSpray at")]
    [InlineData("Meat x3], knife durability 47, decal cutout 0, corpse can be cleared True, refused: True")]
    [InlineData("hunter: animation Skinning at once, camera holder rotation (30, 15, 0)")]
    [InlineData("Error: Failed to get additional chance to tier \"Iron\""), InlineData("Meat x2], knife durability 37")]
    public void PlayerAndHunterSkinDeadAnimalsForLootAfterTheRefusals(string p_line) => Assert.Contains(p_line, _output);

    [Theory]
    [InlineData("[prompt] living deer, panel shown: False")]
    [InlineData("[prompt] dead deer, panel shown: True: Skin Deer | Hold | to skin | E; amounts: 1-3, 2, hidden")]
    [InlineData("[prompt] knife equipped, requirement: hidden; unequipped: Requires Knife")]
    [InlineData("[prompt] skinned deer, panel shown: False")]
    public void PromptShowsTheDeadDeerAndFollowsTheKnife(string p_line) => Assert.Contains(p_line, _output);

    [Theory]
    [InlineData("[achievement] boar killed by the hunter: unlocked False")]
    [InlineData("[achievement] a boar left: unlocked False")]
    [InlineData("[achievement] boar2 hit, alive: unlocked False")]
    [InlineData("[achievement] boar2 killed by the player: unlocked True")]
    public void AchievementUnlocksOnceForThePlayersKillsAndSkins(string p_line) => Assert.Contains(p_line, _output);

    [Theory]
    [InlineData("[quest] Skin Deer: 1/2; [achievement]")]
    [InlineData("[quest] boar skinned: Skin Deer: 1/2")]
    [InlineData("[quest] deer3 skinned: Skin Deer: 2/2, complete True")]
    public void QuestCountsThePlayersDeerSkinningsToCompletion(string p_line) => Assert.Contains(p_line, _output);

    [Theory]
    [InlineData("skinned deer refused: True, corpse can be cleared True; unskinned boar: False; [quest] Skin Deer: 1/2")]
    [InlineData("[save] deer kill and skin loaded: a boar kill unlocks True")]
    public void SaveRestoresTheSkinnedDeerTheAchievementAndTheQuest(string p_line) => Assert.Contains(p_line, _output);

    [Fact]
    public void ASaveThatLacksAValueLoadsTheDefaultSilently()
    {
        // Redirects the console again so that only output from this call is checked.
        var output = new StringWriter();
        Console.SetOut(output);
        Assert.Equal(0, new SaveRegister().GetValue<int>(0, true));
        Assert.Empty(output.ToString());
    }
}
