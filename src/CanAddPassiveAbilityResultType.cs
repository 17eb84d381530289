/// <summary>
/// Result of checking whether a passive ability can be added: allowed, maximum reached, or already
/// equipped.
/// </summary>
public enum CanAddPassiveAbilityResultType
{
    Yes,
    No_Maximum,
    No_AlreadyEquipped
}
