/*
 * Base_Sense_AI's behaviour, unchanged, as its own component type.
 */
using UnityEngine;

public class Sense_AI : Base_Sense_AI {

}
