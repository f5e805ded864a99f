/*
 * Declares two interfaces that let a component raise or lower a float value by a given amount.
 */
using UnityEngine;

namespace ProgressBar.Utils
{
	public interface IIncrementable
	{
		void IncrementValue(float inc);
	}

	public interface IDecrementable
	{
		void DecrementValue(float dec);
	}
}
