// Stand-in for the Fungus asset (flowchart): a component holding named Blocks (the Block components on its
// object) and keyed variables. Its editor data is not here; the host builds blocks and variables in code
// with AddBlock, Block.AddCommand and AddVariable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
	public class Flowchart : MonoBehaviour
	{
		public string description = "";
		public List<Variable> variables = new List<Variable>();

		// Host side: adds an empty block named blockName to this flowchart's object.
		public Block AddBlock(string blockName)
		{
			var block = gameObject.AddComponent<Block>();
			block.blockName = blockName;
			block.flowchart = this;
			return block;
		}

		// Host side: adds a variable component of type T under key.
		public T AddVariable<T>(string key) where T : Variable
		{
			var variable = gameObject.AddComponent<T>();
			variable.key = key;
			variables.Add(variable);
			return variable;
		}

		public Block FindBlock(string blockName)
		{
			foreach (var block in GetComponents<Block>())
			{
				if (block.blockName == blockName)
				{
					return block;
				}
			}
			return null;
		}

		public void ExecuteBlock(string blockName)
		{
			var block = FindBlock(blockName);
			if (block == null)
			{
				Debug.LogError("Block " + blockName + " does not exist");
				return;
			}
			ExecuteBlock(block);
		}

		public bool ExecuteBlock(Block block, int commandIndex = 0, Action onComplete = null)
		{
			if (block == null)
			{
				Debug.LogError("Block must not be null");
				return false;
			}
			return block.Execute(commandIndex, onComplete);
		}

		public void StopAllBlocks()
		{
			foreach (var block in GetComponents<Block>())
			{
				block.Stop();
			}
		}

		public bool HasExecutingBlocks()
		{
			foreach (var block in GetComponents<Block>())
			{
				if (block.IsExecuting())
				{
					return true;
				}
			}
			return false;
		}

		public Variable GetVariable(string key)
		{
			foreach (var variable in variables)
			{
				if (variable != null && variable.key == key)
				{
					return variable;
				}
			}
			return null;
		}

		public T GetVariable<T>(string key) where T : Variable
		{
			foreach (var variable in variables)
			{
				if (variable != null && variable.key == key && variable is T)
				{
					return (T)variable;
				}
			}
			return null;
		}
	}
}
