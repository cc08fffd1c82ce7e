/*
 * Platform type that keeps every default behaviour of AbstractPlatform.
 */
using UnityEngine;

namespace Platform 
{
	public class IPhonePlatform : AbstractPlatform 
	{

	}
} 
