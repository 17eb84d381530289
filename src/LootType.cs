/// <summary>
/// Each value but None is a distinct power of two, so values can be OR-combined.
/// </summary>
public enum LootType {
	None = 0,
	Pickup = 1,
	WeaponDefinition = 2,
	WeaponComponent = 4,
	Equipment = 8, 
	Money = 16,
	CommonDrops = 32,     // Healthup, shield pickup
	PermanentUpgrades = 64, // Cross-run
	WdWcUpgradesShared = 128 // Cross run, it contains both PermanentUpgrades + WeaponDefinition + WeaponComponent
}
