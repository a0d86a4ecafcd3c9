/*
 * Abstract Modifier type that derives from TraitDefinition and adds no members.
 */
using UnityEngine;

public abstract class Modifier : TraitDefinition
{
    
}
