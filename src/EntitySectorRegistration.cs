/*
 * Ties sector registration to an owner's lifecycle: Cache stores the owning interface, OnSetup
 * registers with the sector manager, OnReset unregisters, and start and stop do nothing.
 */
using UnityEngine;

public class EntitySectorRegistration : SectorRegistrationBase, IInterfaceInitializable
{
    [HideInInspector]
    public TargetInterface MyInterface;
    public void Cache(TargetInterface ownerInterface)
    {
        MyInterface = ownerInterface;
    }
    

    public void OnReset()
    {
        Unregister();
    }


    public void OnSetup()
    {
        Register();
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }
}
