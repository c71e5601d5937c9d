/*
 * EventArgs wrappers that each carry one value, used by ActionContext for messages, progress
 * percentages and the queue's success flag.
 */
using System;

namespace TelsaTra.InstallerLib
{
	public class StringArg : EventArgs
	{
		public string Value;
		
		public StringArg(string value)
		{
			Value = value;
		}
	}

	public class DoubleArg : EventArgs
	{
		public double Value;

		public DoubleArg(double value)
		{
			Value = value;
		}
	}

	public class BoolArg : EventArgs
	{
		public bool Value;

		public BoolArg(bool value)
		{
			Value = value;
		}
	}
}
