/*
 * Starts a run, then records each progression event as a string so repeated calls can be checked
 * in order. Every unlock, research, dialog, finish, ability and flag method is called at least
 * once on the live GlobalProgressionManager. StandIn.Quit ends the session, and a second start
 * loads a new manager whose data must hold every change.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The account progression: loaded at boot, changed through its own methods, saved on quit and loaded again.</summary>
    public class ProgressionTests : CombatWorld
    {
        [Fact]
        public void UnlocksResearchDialogsBiomesAbilitiesAndFlagsRaiseTheirEventsAndSurviveARestart()
        {
            StartRun();
            GlobalProgressionManager progression = AccountReferenceManager.Instance.GlobalProgressionManager;
            // Starting the run counts one entry into the Purple biome.
            Assert.Equal(1, progression.Data.GetBiomeEnterCount("Purple"));
            Assert.Equal(new[] { "Renegade", "Striker" }, progression.Data.UnlockedShipIDs);
            Assert.True(progression.IsResearched("WD_Blaster"));
            Assert.False(progression.IsResearched("WD_Charger"));
            Assert.False(progression.IsResearched("WC_Rapid"));

            List<string> events = new List<string>();
            // Each listener flattens its arguments into one string, so the whole sequence is
            // compared in a single Equal below.
            progression.OnUnlockPilotShip.AddListener((pilot, id, count) => events.Add((pilot ? "pilot " : "ship ") + id + " " + count));
            progression.OnWeaponPartResearched.AddListener((id, bought) => events.Add("research " + id));
            progression.OnWeaponPartFullyResearched.AddListener(id => events.Add("researched " + id));
            progression.OnUpdateSeenDialogID.AddListener(id => events.Add("seen " + id));
            progression.OnGalaxyFinish.AddListener((id, count) => events.Add("finish " + id + " " + count));
            progression.OnFoundPassiveAbility.AddListener((id, count) => events.Add("ability " + id + " " + count));

            // Unlocking Bulwark a second time raises no event: only one "ship Bulwark 3" is
            // expected, 3 being the count with the two starting ships.
            progression.UnlockShipID("Bulwark");
            progression.UnlockShipID("Bulwark");
            progression.UnlockPilotID("Rookie");
            // The calls add 2, 1 and 1 points, yet two "research" events and one "researched"
            // event are expected, and the reloaded points read 3.
            progression.AddResearchPointsToWeaponPart("WC_Rapid", 2);
            progression.AddResearchPointsToWeaponPart("WC_Rapid");
            progression.AddResearchPointsToWeaponPart("WC_Rapid");
            // A dialog seen twice raises one event, while finishing Purple twice raises two, with
            // counts 1 and 2.
            progression.UpdateSeenDialogID("LobbyWelcome");
            progression.UpdateSeenDialogID("LobbyWelcome");
            progression.FinishGalaxyBiome("Purple");
            progression.FinishGalaxyBiome("Purple");
            progression.AcquirePassiveAbility("Regeneration");
            // AddProgressionFlag returns true only when the flag was not already set.
            Assert.True(progression.Data.AddProgressionFlag("MET_THE_CREW"));
            Assert.False(progression.Data.AddProgressionFlag("MET_THE_CREW"));

            Assert.Equal(new[] { "ship Bulwark 3", "pilot Rookie 3", "research WC_Rapid", "research WC_Rapid", "researched WC_Rapid",
                "seen LobbyWelcome", "finish Purple 1", "finish Purple 2", "ability Regeneration 1" }, events);
            // The starting asset is copied, never changed.
            Assert.Equal(2, StartingGlobalProgression.Instance.Data.UnlockedShipIDs.Count);
            // Everything checked after this point is what came back through this quit and the next
            // start.
            StandIn.Quit();

            Start();
            // Frames up to 35, with Return at frame 30, take the game back to the point where the
            // account progression is loaded again.
            Run(35, "Return@30");
            GlobalProgressionManager loaded = AccountReferenceManager.Instance.GlobalProgressionManager;
            Assert.NotSame(progression, loaded);
            Assert.Equal(new[] { "Renegade", "Striker", "Bulwark" }, loaded.Data.UnlockedShipIDs);
            Assert.Equal(new[] { "Pilot", "Ace", "Rookie" }, loaded.Data.UnlockedAvatarIDs);
            Assert.True(loaded.IsResearched("WC_Rapid"));
            Assert.True(loaded.IsResearched("WD_Charger")); // the unlocked ship's own weapon
            Assert.Equal(3, loaded.Data.WeaponProgressionData["WC_Rapid"].ResearchPoints);
            Assert.Contains("LobbyWelcome", loaded.Data.SeenDialogIDsHashset);
            Assert.Equal(1, loaded.Data.GetBiomeEnterCount("Purple"));
            Assert.Equal(2, loaded.Data.GetBiomeEnterCount("Purple_Finish"));
            Assert.Contains("Regeneration", loaded.Data.PassiveAbilitiesFoundHashset);
            Assert.True(loaded.Data.HasProgressionFlag("MET_THE_CREW"));
        }
    }
}
