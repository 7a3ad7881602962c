// The AI's shared enums.
public static class AIEnum
{
    // Ordered by priority, lowest first: Base_AI keeps the higher of its current and its new state.
    public enum AIState
    {
        none,
        wander,
        patrol,
        quickPatrol,
        mazePatrol,
        sleep,
        timedWait,
        waitAtTarget,
        chooseTarget,
        travelToTarget,
        quickTravelToTarget,
        sprintTravelToTarget,
        search,
        mazeSearch,
        gather,
        interactWithObject,
        looting,
        deliverLoot,
        followTrail,
        smelling,
        followSound,
        heardNoise,
        hide,
        guardingPrison,
        deliveringPrisoner,
        destroyDestructable,
        enterDumbwaiter,
        followPlayer,
        seeingPlayer,
        captureRefugee,
        attackPlayer,
        capturePlayer,
        fightingWithRats,
        delayedIncap,
        stunned,
        incapacitated,
        trapped
    }

    public enum AIBehaviours
    {
        none,
        activateActivatable,
        aimBow,
        attackRat,
        capturePlayer,
        captureRefugee,
        chasePlayer,
        chaseRat,
        chaseRefugee,
        chooseHideTarget,
        choosePatrolWaypoint,
        choosePoolHide,
        chooseTarget,
        delay,
        deliverPrisoner,
        detroyDestructable,
        drawBow,
        dropOffLoot,
        endSearch,
        endStun,
        enterDumbwaiter,
        escape,
        fireBow,
        followPlayer,
        followScent,
        followSound,
        followTrail,
        gatherIngredient,
        guardPrison,
        hide,
        incapDelay,
        knockArrow,
        listening,
        lookForTargets,
        lootContainer,
        openContainer,
        openLootStash,
        removeTalkingAbility,
        restoreTalkingAbility,
        searchListening,
        seePlayer,
        setDelayTime,
        setTravelTarget,
        setTravelToLootStash,
        sleep,
        smellScent,
        sprintTravelToTarget,
        startHiding,
        startIncapDelay,
        startListening,
        startLookingForTargets,
        startSmelling,
        startStun,
        stunned,
        timeDelay,
        travelToContainer,
        travelToHideTarget,
        travelToPool,
        travelToPrison,
        travelToSearchLocation,
        travelToTarget,
        wander
    }

    public enum NavigationSpeed
    {
        Stationary,
        Slow,
        Regular,
        Fast,
        VeryFast,
        OverrideFromTarget
    }

    public enum AIRace
    {
        None,
        none = None,
        Mouse,
        Rat,
        Mole,
        Stoat,
        Stoat_Mila
    }

    public enum AITargetType
    {
        Player
    }
}
