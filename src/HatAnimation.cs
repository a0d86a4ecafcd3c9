/*
 * Hat detail animation that takes all behaviour from PipDetailAnimation and adds no overrides.
 */
using UnityEngine;

public class HatAnimation : PipDetailAnimation {}
