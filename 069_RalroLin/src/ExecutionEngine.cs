/*
 * Implements the arithmetic, comparison, conversion and type-resolution steps of a stack-based
 * interpreter over StackValue operands tagged by GetKind(): kind 10 holds an Int32Node, 22 an
 * Int64Value, 21 an enum value and 17 a DoubleValue. Static handlers sharing the (engine, operand)
 * signature pop operands, combine them through helpers such as Add, Multiply, Divide, IsLessThan
 * or ShiftLeft, and push the result, or set pendingIndex to request a jump. InvokeMethod drives
 * one call: it converts caller arguments into stack values, resets per-run state, calls Run over
 * codeBytes, turns the remaining stack value into the declared return type and copies locked
 * parameters back. ResolveType and ResolveMethod map stored tokens to reflection types and
 * methods, including generic instantiation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;

internal sealed partial class ExecutionEngine
{
	/// <summary>
	/// Combines two integral operands with &amp;. A mixed int/enum pair stays 32-bit unless the
	/// enum's underlying type is long or ulong, and any pairing with an Int64Value yields an
	/// Int64Value. Example: Int32 0x0F &amp; an int-based enum of value 0x3C gives Int32 0x0C.
	/// Pairs not matched below, including doubles or an Int32 on the left with an Int64Value on the
	/// right, throw InvalidOperationException.
	/// </summary>
	private StackValue BitwiseAnd(StackValue left, StackValue right)
	{
		int leftInt;
		Type rightType;
		int rightInt;
		Type leftType;
		Type leftEnumType;
		Type rightEnumType;
		if (left.GetKind() == 10)
		{
			if (right.GetKind() == 10)
			{
				int leftValue = ((Int32Node)left).Value();
				int rightValue = ((Int32Node)right).Value();
				Int32Node result = new Int32Node();
				result.SetValue(leftValue & rightValue);
				return result;
			}
			if (right.GetKind() == 21)
			{
				leftInt = ((Int32Node)left).Value();
				rightType = Enum.GetUnderlyingType(right.GetObject().GetType());
				// A 64-bit enum forces widening, and the int is sign-extended, so -1 &
				// 0x1_0000_0000L gives 0x1_0000_0000L.
				if (rightType == typeof(long) || rightType == typeof(ulong))
				{
					long rightLong = Convert.ToInt64(right.GetObject());
					return new Int64Value((long)leftInt & rightLong);
				}
				int rightValue = Convert.ToInt32(right.GetObject());
				Int32Node result = new Int32Node();
				result.SetValue(leftInt & rightValue);
				return result;
			}
		}
		if (left.GetKind() == 22)
		{
			if (right.GetKind() == 22)
			{
				long leftValue = ((Int64Value)left).GetValue();
				long rightValue = ((Int64Value)right).GetValue();
				Int64Value result = new Int64Value();
				result.SetValue(leftValue & rightValue);
				return result;
			}
			if (right.GetKind() == 21)
			{
				long leftValue = ((Int64Value)left).GetValue();
				long rightValue = Convert.ToInt64(right.GetObject());
				return new Int64Value(leftValue & rightValue);
			}
		}
		if (left.GetKind() == 21)
		{
			if (right.GetKind() == 10)
			{
				rightInt = ((Int32Node)right).Value();
				leftType = Enum.GetUnderlyingType(left.GetObject().GetType());
				if (leftType == typeof(long) || leftType == typeof(ulong))
				{
					return new Int64Value(Convert.ToInt64(left.GetObject()) & (long)rightInt);
				}
				int leftValue = Convert.ToInt32(left.GetObject());
				Int32Node result = new Int32Node();
				result.SetValue(leftValue & rightInt);
				return result;
			}
			else if (right.GetKind() == 22)
			{
				long leftValue = Convert.ToInt64(left.GetObject());
				long rightValue = ((Int64Value)right).GetValue();
				Int64Value result = new Int64Value();
				result.SetValue(leftValue & rightValue);
				return result;
			}
			else if (right.GetKind() == 21)
			{
				// If either side is a 64-bit enum, both sides are widened to 64 bits. A ulong enum
				// keeps its bit pattern, so values above long.MaxValue are masked as usual.
				leftEnumType = Enum.GetUnderlyingType(left.GetObject().GetType());
				rightEnumType = Enum.GetUnderlyingType(right.GetObject().GetType());
				if (leftEnumType == typeof(long) || leftEnumType == typeof(ulong) || rightEnumType == typeof(long) || rightEnumType == typeof(ulong))
				{
					long leftLong = leftEnumType == typeof(ulong) ? unchecked((long)Convert.ToUInt64(left.GetObject())) : Convert.ToInt64(left.GetObject());
					long rightLong = rightEnumType == typeof(ulong) ? unchecked((long)Convert.ToUInt64(right.GetObject())) : Convert.ToInt64(right.GetObject());
					return new Int64Value(leftLong & rightLong);
				}
				int leftValue = Convert.ToInt32(left.GetObject());
				int rightValue = Convert.ToInt32(right.GetObject());
				return new Int32Node(leftValue & rightValue);
			}
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// InvokeMethod resets isAborted to false before each Run.
	/// </summary>
	private void Halt()
	{
		this.isAborted = true;
	}

	/// <summary>
	/// Multiplies two numeric operands. Int32 pairs are handled inline: isUnsigned chooses whether
	/// the bits are read as uint or int, and checkOverflow makes the product throw
	/// OverflowException when it does not fit. Example: unsigned 0x10000 * 0x10000 throws when
	/// checked but yields 0 unchecked. An enum operand is first replaced by an Int32Node or
	/// Int64Value, chosen by its underlying type, and the call recurses. Any pairing with an
	/// Int64Value goes to Multiply2 with the int side widened.
	/// </summary>
	private static StackValue Multiply(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
	{
		if (left.GetKind() == 10)
		{
			if (right.GetKind() == 10)
			{
				int num;
				if (isUnsigned)
				{
					uint num2 = (uint)((Int32Node)left).Value();
					uint num3 = (uint)((Int32Node)right).Value();
					uint value;
					if (checkOverflow)
					{
						value = checked(num2 * num3);
					}
					else
					{
						value = num2 * num3;
					}
					// (int)value reinterprets the uint bits, so 3000000000u is stored as
					// -1294967296.
					return new Int32Node((int)value);
				}
				int leftValue = ((Int32Node)left).Value();
				int rightValue = ((Int32Node)right).Value();
				if (checkOverflow)
				{
					num = checked(leftValue * rightValue);
				}
				else
				{
					num = leftValue * rightValue;
				}
				return new Int32Node(num);
			}
			else
			{
				if (right.GetKind() == 22)
				{
					return Multiply2(new Int64Value((long)((Int32Node)left).Value()), right, checkOverflow, isUnsigned);
				}
				if (right.GetKind() == 21)
				{
					Type type = Enum.GetUnderlyingType(right.GetObject().GetType());
					if (type == typeof(long) || type == typeof(ulong))
					{
						return Multiply2(new Int64Value((long)((Int32Node)left).Value()), new Int64Value(Convert.ToInt64(right.GetObject())), checkOverflow, isUnsigned);
					}
					return ExecutionEngine.Multiply(left, new Int32Node(Convert.ToInt32(right.GetObject())), checkOverflow, isUnsigned);
				}
			}
		}
		if (left.GetKind() == 22)
		{
			if (right.GetKind() == 22)
			{
				return Multiply2(left, right, checkOverflow, isUnsigned);
			}
			if (right.GetKind() == 10)
			{
				return Multiply2(left, new Int64Value((long)((Int32Node)right).Value()), checkOverflow, isUnsigned);
			}
			if (right.GetKind() == 21)
			{
				Type type2 = Enum.GetUnderlyingType(right.GetObject().GetType());
				if (type2 == typeof(long) || type2 == typeof(ulong))
				{
					return Multiply2(left, new Int64Value(Convert.ToInt64(right.GetObject())), checkOverflow, isUnsigned);
				}
				return Multiply2(left, new Int32Node(Convert.ToInt32(right.GetObject())), checkOverflow, isUnsigned);
			}
		}
		else
		{
			// Doubles only multiply with doubles; an Int32 or Int64 paired with a double falls
			// through to the throw.
			if (left.GetKind() == 17 && right.GetKind() == 17)
			{
				DoubleValue result = new DoubleValue();
				result.SetValue(((DoubleValue)left).GetValue() * ((DoubleValue)right).GetValue());
				return result;
			}
			// A left enum is replaced by its integer value and the whole dispatch repeats, so the
			// right side is still matched against every case above.
			if (left.GetKind() == 21)
			{
				Type type3 = Enum.GetUnderlyingType(left.GetObject().GetType());
				if (type3 == typeof(long) || type3 == typeof(ulong))
				{
					return ExecutionEngine.Multiply(new Int64Value(Convert.ToInt64(left.GetObject())), right, checkOverflow, isUnsigned);
				}
				return ExecutionEngine.Multiply(new Int32Node(Convert.ToInt32(left.GetObject())), right, checkOverflow, isUnsigned);
			}
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Ignores its operand and forwards to ExecuteComparison with both flags true.
	/// </summary>
	private static void CompareEqualsFlag(ExecutionEngine engine, StackValue operand)
	{
		engine.ExecuteComparison(true, true);
	}

	/// <summary>
	/// Public entry point; passes the stream, name and arguments unchanged to ExecuteNamed.
	/// </summary>
	public void Execute(Stream stream, string name, object[] arguments)
	{
		this.ExecuteNamed(stream, name, arguments);
	}

	/// <summary>
	/// Pops a value, narrows it to short with overflow checking, and pushes it back widened to an
	/// Int32Node. Integers are read as unsigned first, so 1000 passes but -1 becomes 4294967295 and
	/// throws OverflowException. Doubles are truncated toward zero, so 12.9 gives 12. Any other
	/// kind throws InvalidOperationException.
	/// </summary>
	private static void ConvertToInt16(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		short num;
		switch (value.GetKind())
		{
		case 10:
			num = checked((short)(uint)((Int32Node)value).Value());
			break;
		case 22:
			num = checked((short)(ulong)((Int64Value)value).GetValue());
			break;
		case 21:
			num = checked((short)Convert.ToUInt64(((EnumOperand)value).GetValue()));
			break;
		case 17:
			num = checked((short)((DoubleValue)value).GetValue());
			break;
		default:
			throw new InvalidOperationException();
		}
		engine.PushOperand(new Int32Node((int)num));
	}

	/// <summary>
	/// CompareFlagsReversed pops two operands and pushes Add(left, right) with checkOverflow true
	/// and isUnsigned false, so an Int32 sum past int.MaxValue throws OverflowException.
	/// </summary>
	private static void MultiplyUnchecked(ExecutionEngine engine, StackValue operand)
	{
		engine.CompareFlagsReversed(true, false);
	}

	/// <summary>
	/// Divides left by right using the same widening as Add and Multiply. An enum becomes an
	/// Int32Node or Int64Value by its underlying type, and any pairing with an Int64Value goes to
	/// Divide2. Signed Int32 division truncates toward zero, throws DivideByZeroException on a zero
	/// divisor, and throws OverflowException for int.MinValue / -1. Double division follows IEEE
	/// rules, so 1.0 / 0.0 yields infinity. There is no overflow flag here.
	/// </summary>
	private StackValue Divide(StackValue left, StackValue right, bool isUnsigned)
	{
		if (left.GetKind() == 10)
		{
			if (right.GetKind() == 10)
			{
				int quotient;
				if (!isUnsigned)
				{
					int dividend = ((Int32Node)left).Value();
					int divisor = ((Int32Node)right).Value();
					quotient = dividend / divisor;
				}
				else
				{
					// With isUnsigned both sides are read as uint, so -2 / 2 becomes 4294967294 /
					// 2 = 2147483647.
					int dividend = ((Int32Node)left).Value();
					uint divisor = (uint)((Int32Node)right).Value();
					quotient = (int)((uint)dividend / divisor);
				}
				return new Int32Node(quotient);
			}
			if (right.GetKind() == 22)
			{
				return Divide2(new Int64Value((long)((Int32Node)left).Value()), right, isUnsigned);
			}
			if (right.GetKind() == 21)
			{
				Type rightType = Enum.GetUnderlyingType(right.GetObject().GetType());
				if (rightType == typeof(long) || rightType == typeof(ulong))
				{
					return Divide2(new Int64Value((long)((Int32Node)left).Value()), new Int64Value(Convert.ToInt64(right.GetObject())), isUnsigned);
				}
				return this.Divide(left, new Int32Node(Convert.ToInt32(right.GetObject())), isUnsigned);
			}
		}
		if (left.GetKind() == 22)
		{
			if (right.GetKind() == 22)
			{
				return Divide2(left, right, isUnsigned);
			}
			if (right.GetKind() == 10)
			{
				return Divide2(left, new Int64Value((long)((Int32Node)right).Value()), isUnsigned);
			}
			if (right.GetKind() == 21)
			{
				Type rightEnumType = Enum.GetUnderlyingType(right.GetObject().GetType());
				if (rightEnumType == typeof(long) || rightEnumType == typeof(ulong))
				{
					return Divide2(left, new Int64Value(Convert.ToInt64(right.GetObject())), isUnsigned);
				}
				return Divide2(left, new Int32Node(Convert.ToInt32(right.GetObject())), isUnsigned);
			}
		}
		else
		{
			if (left.GetKind() == 17 && right.GetKind() == 17)
			{
				DoubleValue result = new DoubleValue();
				result.SetValue(((DoubleValue)left).GetValue() / ((DoubleValue)right).GetValue());
				return result;
			}
			if (left.GetKind() == 21)
			{
				Type leftType = Enum.GetUnderlyingType(left.GetObject().GetType());
				if (leftType == typeof(long) || leftType == typeof(ulong))
				{
					return this.Divide(new Int64Value(Convert.ToInt64(left.GetObject())), right, isUnsigned);
				}
				return this.Divide(new Int32Node(Convert.ToInt32(left.GetObject())), right, isUnsigned);
			}
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Pushes the IndexOperand's index as an Int32 constant through PushConstant.
	/// </summary>
	private static void ThrowFromToken(ExecutionEngine engine, StackValue operand)
	{
		engine.PushConstant((int)((IndexOperand)operand).GetIndex());
	}

	/// <summary>
	/// Right is popped first because it was pushed last. Since IsLessThan compares Int32 values as
	/// unsigned, -1 &lt; 1 pushes 0.
	/// </summary>
	private static void CompareLessThanFlag(ExecutionEngine engine, StackValue operand)
	{
		StackValue right = engine.PopOperand();
		StackValue left = engine.PopOperand();
		engine.PushOperand(new Int32Node(ExecutionEngine.IsLessThan(left, right) ? 1 : 0));
	}

	/// <summary>
	/// Adds two numeric operands with the dispatch Multiply uses: Int32 pairs are added inline,
	/// enums are rewritten to an Int32Node or Int64Value by underlying type, pairings with an
	/// Int64Value go to AddInt64, and doubles only combine with doubles. Example: a signed checked
	/// int.MaxValue + 1 throws OverflowException, while unchecked it wraps to int.MinValue.
	/// </summary>
	private static StackValue Add(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
	{
		if (left.GetKind() == 10)
		{
			if (right.GetKind() == 10)
			{
				int num;
				if (isUnsigned)
				{
					uint num2 = (uint)((Int32Node)left).Value();
					uint num3 = (uint)((Int32Node)right).Value();
					uint value;
					if (checkOverflow)
					{
						value = checked(num2 + num3);
					}
					else
					{
						value = num2 + num3;
					}
					return new Int32Node((int)value);
				}
				int value2 = ((Int32Node)left).Value();
				int value3 = ((Int32Node)right).Value();
				if (checkOverflow)
				{
					num = checked(value2 + value3);
				}
				else
				{
					num = value2 + value3;
				}
				return new Int32Node(num);
			}
			else
			{
				if (right.GetKind() == 22)
				{
					return AddInt64(new Int64Value((long)((Int32Node)left).Value()), right, checkOverflow, isUnsigned);
				}
				if (right.GetKind() == 21)
				{
					Type type = Enum.GetUnderlyingType(right.GetObject().GetType());
					if (type == typeof(long) || type == typeof(ulong))
					{
						return AddInt64(new Int64Value((long)((Int32Node)left).Value()), new Int64Value(Convert.ToInt64(right.GetObject())), checkOverflow, isUnsigned);
					}
					return ExecutionEngine.Add(left, new Int32Node(Convert.ToInt32(right.GetObject())), checkOverflow, isUnsigned);
				}
			}
		}
		if (left.GetKind() == 22)
		{
			if (right.GetKind() == 22)
			{
				return AddInt64(left, right, checkOverflow, isUnsigned);
			}
			if (right.GetKind() == 10)
			{
				return AddInt64(left, new Int64Value((long)((Int32Node)right).Value()), checkOverflow, isUnsigned);
			}
			if (right.GetKind() == 21)
			{
				Type type2 = Enum.GetUnderlyingType(right.GetObject().GetType());
				if (type2 == typeof(long) || type2 == typeof(ulong))
				{
					return AddInt64(left, new Int64Value(Convert.ToInt64(right.GetObject())), checkOverflow, isUnsigned);
				}
				return AddInt64(left, new Int32Node(Convert.ToInt32(right.GetObject())), checkOverflow, isUnsigned);
			}
		}
		else
		{
			if (left.GetKind() == 17 && right.GetKind() == 17)
			{
				DoubleValue result = new DoubleValue();
				result.SetValue(((DoubleValue)left).GetValue() + ((DoubleValue)right).GetValue());
				return result;
			}
			if (left.GetKind() == 21)
			{
				Type type3 = Enum.GetUnderlyingType(left.GetObject().GetType());
				if (type3 == typeof(long) || type3 == typeof(ulong))
				{
					return ExecutionEngine.Add(new Int64Value(Convert.ToInt64(left.GetObject())), right, checkOverflow, isUnsigned);
				}
				return ExecutionEngine.Add(new Int32Node(Convert.ToInt32(left.GetObject())), right, checkOverflow, isUnsigned);
			}
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Pops a selector, reduces it to uint and, if it indexes the operand's Int32Node table, sets
	/// pendingIndex to the stored target. An out-of-range selector leaves pendingIndex unchanged,
	/// so execution continues with the next step. Example: selector 1 with table {40, 72} jumps to
	/// 72, while selector 2 or -1 (4294967295 as uint) does nothing. Kinds other than 10, 22 and 21
	/// throw.
	/// </summary>
	private static void ConvertToUInt32(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		uint num;
		switch (value.GetKind())
		{
		case 10:
			num = (uint)((Int32Node)value).Value();
			break;
		case 22:
			num = (uint)((Int64Value)value).GetValue();
			break;
		case 21:
			num = (uint)Convert.ToInt64(value.GetObject());
			break;
		default:
			throw new InvalidOperationException();
		}
		Int32Node[] array = (Int32Node[])((ArrayRefOperand)operand).GetItems();
		// Widening through ulong keeps a large uint from turning negative before the bounds test.
		if ((long)(ulong)num >= array.Length)
		{
			return;
		}
		uint target = (uint)array[(int)num].Value();
		engine.SetPendingIndex(target);
	}

	/// <summary>
	/// Forwards its operand to CallInstance.
	/// </summary>
	private static void PushLocalAddress(ExecutionEngine engine, StackValue operand)
	{
		engine.CallInstance(operand);
	}

	/// <summary>
	/// Stores a jump target. Null means no jump is pending, and InvokeMethod resets it to null
	/// before each Run.
	/// </summary>
	private void SetPendingIndex(uint index)
	{
		this.pendingIndex = new uint?(index);
	}

	/// <summary>
	/// Calls StoreElement with IntPtrType; the operand is not used.
	/// </summary>
	private static void PushObjectType(ExecutionEngine engine, StackValue operand)
	{
		engine.StoreElement(IntPtrType);
	}

	/// <summary>
	/// Pops right and then left, and pushes SubtractOperands(left, right, ...). The stack order
	/// fixes the sign: with 5 pushed before 3, the result is 5 - 3 = 2.
	/// </summary>
	private void CompareFlags(bool checkOverflow, bool isUnsigned)
	{
		StackValue right = this.PopOperand();
		StackValue left = this.PopOperand();
		this.PushOperand(SubtractOperands(left, right, checkOverflow, isUnsigned));
	}

	/// <summary>
	/// Calls Stop(false); the operand is not used.
	/// </summary>
	private static void PopAndHalt(ExecutionEngine engine, StackValue operand)
	{
		engine.Stop(false);
	}

	private static void ReturnFromMethod(ExecutionEngine engine, StackValue operand)
	{
		engine.Return();
	}

	private static void PushZero(ExecutionEngine engine, StackValue operand)
	{
		engine.PushConstant(0);
	}

	/// <summary>
	/// Decodes the text with Base85Decoder, passes the bytes through an XorStream keyed by
	/// SentinelToken(), and reads one Int64 from the start of the result.
	/// </summary>
	private long ReadInt64FromBase64(string text)
	{
		MemoryStream memoryStream = new MemoryStream(Base85Decoder.Decode(text));
		BinaryDataReader reader = new BinaryDataReader(new XorStream(memoryStream, this.SentinelToken()));
		long num = reader.ReadInt64();
		memoryStream.Dispose();
		return num;
	}

	private static void ThrowNotSupported(ExecutionEngine engine, StackValue operand)
	{
		throw new NotSupportedException(StringLookup.Get(-1350919890));
	}

	/// <summary>
	/// Pushes the instruction's own operand, so the immediate value becomes the top of the stack.
	/// </summary>
	private static void PushValue(ExecutionEngine engine, StackValue operand)
	{
		engine.PushOperand(operand);
	}

	/// <summary>
	/// Pushes the UShortValue operand's value, widened to int, as a constant.
	/// </summary>
	private static void ConvertEnumToInt32(ExecutionEngine engine, StackValue operand)
	{
		engine.PushConstant((int)((UShortValue)operand).GetValue());
	}

	/// <summary>
	/// Pops right and then left, and pushes their sum from Add with the given flags.
	/// </summary>
	private void CompareFlagsReversed(bool checkOverflow, bool isUnsigned)
	{
		StackValue right = this.PopOperand();
		StackValue left = this.PopOperand();
		this.PushOperand(ExecutionEngine.Add(left, right, checkOverflow, isUnsigned));
	}

	/// <summary>
	/// Pushes 1 if IsGreaterThan(left, right) holds, else 0; right is popped first because it was
	/// pushed last.
	/// </summary>
	private static void CompareFlagsStatic(ExecutionEngine engine, StackValue operand)
	{
		StackValue right = engine.PopOperand();
		StackValue left = engine.PopOperand();
		engine.PushOperand(new Int32Node(IsGreaterThan(left, right) ? 1 : 0));
	}

	/// <summary>
	/// Finds a generic method on the owner type by name. Only generic method definitions whose
	/// parameter count and generic arity match the entry are considered. Each candidate is checked
	/// first on its return type against GetFallback and then on each parameter against GetEntries,
	/// with method-level generic parameters replaced by the resolved type arguments; a null token
	/// matches any type. The first match is closed with MakeGenericMethod, and if no candidate
	/// matches an exception names the type and method.
	/// </summary>
	private MethodBase ResolveMethod(AclEntry entry)
	{
		Type type = this.ResolveType(entry.GetOwner().GetToken(), false);
		BindingFlags bindingFlags = GetBindingFlags(entry.HasWriteFlag());
		Type[] array = null;
		MethodToken[] array2 = entry.GetReadEntries();
		if (array2 != null)
		{
			array = new Type[array2.Length];
			for (int i = 0; i < array.Length; i++)
			{
				MethodToken token = array2[i];
				// A null token leaves its type-argument slot null, and the matching loop then
				// keeps the open generic parameter for that position.
				if (token != null)
				{
					array[i] = this.ResolveType(token.GetToken(), true);
				}
			}
		}
		MemberInfo[] member = type.GetMember(entry.GetName(), bindingFlags);
		MethodInfo methodInfo = null;
		foreach (MemberInfo memberInfo in member)
		{
			MethodInfo methodInfo2 = (MethodInfo)memberInfo;
			if (methodInfo2.IsGenericMethodDefinition)
			{
				ParameterInfo[] parameters = methodInfo2.GetParameters();
				if (parameters.Length == entry.GetEntries().Length && methodInfo2.GetGenericArguments().Length == entry.GetReadEntries().Length)
				{
					bool flag = true;
					// Starting at -1 folds the return type into the same loop as the parameters.
					for (int j = -1; j < parameters.Length; j++)
					{
						Type type2 = (j == -1) ? methodInfo2.ReturnType : parameters[j].ParameterType;
						if (array != null && type2.IsGenericParameter && type2.DeclaringMethod != null)
						{
							type2 = (array[type2.GenericParameterPosition] ?? type2);
						}
						MethodToken token2 = (j == -1) ? entry.GetFallback() : entry.GetEntries()[j];
						if (token2 != null && !this.MatchesToken(type2, token2))
						{
							flag = false;
							break;
						}
					}
					if (flag)
					{
						methodInfo = methodInfo2;
						break;
					}
				}
			}
		}
		if (methodInfo == null)
		{
			throw new Exception(String.Format(StringLookup.Get(-1350918499), type.Name, entry.GetName()));
		}
		return methodInfo.MakeGenericMethod(array);
	}

	/// <summary>
	/// Throws the exception from CreateMethodAccessException only when ReturnsFalse() is true, the
	/// executing body lacks HasBitTwo, and the target header has HasBitTwo but not HasBitEight.
	/// Every other combination returns without effect.
	/// </summary>
	private void CheckMethodAccess(RecordHeader header)
	{
		if (this.ReturnsFalse() && !this.MethodBodyInfo.HasBitTwo() && header.HasBitTwo() && !header.HasBitEight())
		{
			string value = this.FormatMethodName(header);
			throw CreateMethodAccessException(this.FormatMethodName(this.MethodBodyInfo), value);
		}
	}

	/// <summary>
	/// Reads one byte, one Int32 and then four UInt32 values, 21 bytes in all. The setters are not
	/// called in name order, so reordering these reads would shift every later field.
	/// </summary>
	private static Counters ReadBodyHeader(BinaryDataReader reader)
	{
		Counters counters = new Counters();
		counters.SetFirstInt((int)reader.ReadByte());
		counters.SetSecondInt(reader.ReadInt32());
		counters.SetFourthUint(reader.ReadUInt32());
		counters.SetSecondUint(reader.ReadUInt32());
		counters.SetFirstUint(reader.ReadUInt32());
		counters.SetThirdUint(reader.ReadUInt32());
		return counters;
	}

	/// <summary>
	/// Turns a stored type token into a Type. Kind 0 goes straight to Module.ResolveType. Otherwise
	/// the ExtendedRecord either stands for a generic parameter (GetEnabled), taken from the
	/// method's or the type's argument array, or carries a type name that is looked up by name. A
	/// GetHidden record then closes the generic definition over its resolved entries. isOpen is set
	/// false for generic parameters and for closed instantiations and is otherwise left as passed.
	/// </summary>
	private Type ResolveType(int index, MethodToken token, ref bool isOpen, bool inGenericContext)
	{
		if (token.GetKind() == 0)
		{
			return this.Module.ResolveType(token.GetToken());
		}
		Type type;
		ExtendedRecord record = (ExtendedRecord)token.GetRecord();
		string text;
		if (record.GetEnabled())
		{
			// GetEndIndex selects a method-level argument and takes priority; GetStartIndex is
			// used for a type-level argument only when it is -1. Example: end index 0 picks
			// MethodGenericArguments[0].
			if (record.GetEndIndex() != -1)
			{
				if (this.MethodGenericArguments == null)
				{
					throw new InvalidOperationException(StringLookup.Get(-1350919825));
				}
				type = this.MethodGenericArguments[record.GetEndIndex()];
			}
			else
			{
				if (record.GetStartIndex() == -1)
				{
					throw new Exception();
				}
				if (this.TypeGenericArguments == null)
				{
					throw new InvalidOperationException(StringLookup.Get(-1350920036));
				}
				type = this.TypeGenericArguments[record.GetStartIndex()];
			}
			// Modifiers parsed from the record's title are reapplied to the chosen argument.
			Stack<Position> stack = TypeHelper.ParseTypeModifiers(record.GetTitle());
			type = TypeHelper.ApplyTypeModifiers(type, stack);
			isOpen = false;
			return type;
		}
		string text2 = record.GetTitle();
		type = Type.GetType(text2);
		// When Type.GetType returns null, the title is split at its first comma into a type name
		// and an assembly name. A title without a comma makes Substring throw
		// ArgumentOutOfRangeException.
		if (type == null)
		{
			int num = text2.IndexOf(',');
			text = text2.Substring(0, num);
			string text3 = text2.Substring(num + 1).Trim();
			Assembly currentAssembly = TypeHelper.CurrentAssembly;
			if (text3.Equals(currentAssembly.FullName, StringComparison.Ordinal))
			{
				type = currentAssembly.GetType(text);
			}
			else
			{
				// Other assemblies are matched by exact full name only when Location is empty or
				// unavailable. The NotSupportedException that Location raises for dynamic
				// assemblies is swallowed so that they still take part.
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < assemblies.Length; i++)
				{
					string location = null;
					try
					{
						location = assemblies[i].Location;
					}
					catch (NotSupportedException)
					{
					}
					if (String.IsNullOrEmpty(location) && assemblies[i].FullName.Equals(text3, StringComparison.Ordinal))
					{
						type = assemblies[i].GetType(text);
						if (type != null)
						{
							break;
						}
					}
				}
			}
			// As a last resort, names that pass two StringLookup tests trigger Assembly.Load and a
			// linear search by FullName. Any load or reflection failure is swallowed and leaves
			// type null.
			if (type == null && text.StartsWith(StringLookup.Get(-1350920051), StringComparison.Ordinal) && text.Contains(StringLookup.Get(-1350920025)))
			{
				try
				{
					Assembly assembly = Assembly.Load(text3);
					foreach (Type type2 in assembly.GetTypes())
					{
						if (type2.FullName == text)
						{
							type = type2;
							break;
						}
					}
				}
				catch
				{
				}
			}
		}
		// For a GetHidden record, each entry is resolved, the generic definition is taken from the
		// element type and closed with MakeGenericType, and the modifiers read by GetTypeModifiers
		// are put back.
		if (record.GetHidden())
		{
			Type[] array = new Type[record.GetEntries().Length];
			for (int j = 0; j < record.GetEntries().Length; j++)
			{
				array[j] = this.ResolveType(record.GetEntries()[j].GetToken(), inGenericContext);
			}
			if (array != null)
			{
				Type genericTypeDefinition = TypeHelper.GetElementOfType(type).GetGenericTypeDefinition();
				Stack<Position> stack2 = TypeHelper.GetTypeModifiers(type);
				type = genericTypeDefinition.MakeGenericType(array);
				type = TypeHelper.ApplyTypeModifiers(type, stack2);
			}
			isOpen = false;
		}
		return type;
	}

	/// <summary>
	/// Resolves the Int32 operand to a MethodBase and pushes it wrapped in a MethodOperand.
	/// </summary>
	private static void PushMethodHandle(ExecutionEngine engine, StackValue operand)
	{
		MethodBase methodBase = engine.ResolveMethod(((Int32Node)operand).Value());
		MethodOperand handle = new MethodOperand();
		handle.SetMethod(methodBase);
		engine.PushOperand(handle);
	}

	private void PushInt32(int value)
	{
		this.PushOperand(new Int32Node(value));
	}

	private static void PushTop(ExecutionEngine engine, StackValue operand)
	{
		engine.PushOperand(operand);
	}

	private static void PopValue(ExecutionEngine engine, StackValue operand)
	{
		engine.PopOperand();
	}

	/// <summary>
	/// Resolves the Int32 operand as a type token, pops a value, and pushes StackValue.Create of
	/// its object under that type, so the value is re-tagged by the resolved type rather than by
	/// its stack kind.
	/// </summary>
	private static void BoxValue(ExecutionEngine engine, StackValue operand)
	{
		int num = ((Int32Node)operand).Value();
		Type type = engine.ResolveType(num, true);
		StackValue boxed = StackValue.Create(engine.PopOperand().GetObject(), type);
		engine.PushOperand(boxed);
	}

	/// <summary>
	/// Has the same shape as ConvertToInt16 but narrows to ushort: 65535 fits, while 65536 and
	/// negative Int32 values, which are read as large uint, throw OverflowException.
	/// </summary>
	private static void ConvertToUInt16(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		ushort num;
		switch (value.GetKind())
		{
		case 10:
			num = checked((ushort)(uint)((Int32Node)value).Value());
			break;
		case 22:
			num = checked((ushort)(ulong)((Int64Value)value).GetValue());
			break;
		case 21:
			num = checked((ushort)Convert.ToUInt64(((EnumOperand)value).GetValue()));
			break;
		case 17:
			num = checked((ushort)((DoubleValue)value).GetValue());
			break;
		default:
			throw new InvalidOperationException();
		}
		engine.PushOperand(new Int32Node((int)num));
	}

	/// <summary>
	/// Applies only when ReturnsFalse() is true and the executing body lacks HasBitTwo. It walks
	/// from the member outward through its declaring types and inspects attributes from the
	/// assembly that defines SecurityCriticalAttribute. The first of two looked-up full names that
	/// it finds decides the outcome: the first name throws a method, field or type access exception
	/// according to the member kind, and the second ends the walk with no error.
	/// </summary>
	private void CheckSecurityCritical(MemberInfo info)
	{
		if (this.ReturnsFalse() && !this.MethodBodyInfo.HasBitTwo())
		{
			bool flag = false;
			bool found = false;
			Assembly securityAssembly = typeof(SecurityCriticalAttribute).Assembly;
			// Setting found ends the walk at the first decisive attribute, so an inner member's
			// attribute outranks one on its declaring type.
			for (MemberInfo memberInfo = info; memberInfo != null && !found; memberInfo = memberInfo.DeclaringType)
			{
				foreach (object obj in memberInfo.GetCustomAttributes(false))
				{
					Type type = obj.GetType();
					if (type.Assembly == securityAssembly)
					{
						string fullName = type.FullName;
						if (StringLookup.Get(-1350920103).Equals(fullName, StringComparison.Ordinal))
						{
							flag = true;
							found = true;
							break;
						}
						if (StringLookup.Get(-1350920087).Equals(fullName, StringComparison.Ordinal))
						{
							found = true;
							break;
						}
					}
				}
			}
			if (flag)
			{
				if (info is MethodBase)
				{
					string value = DescribeMethod((MethodBase)info);
					throw CreateMethodAccessException(this.FormatMethodName(this.MethodBodyInfo), value);
				}
				if (info is FieldInfo)
				{
					string value2 = info.DeclaringType.FullName + StringLookup.Get(-1350920025) + info.Name;
					throw CreateFieldAccessException(this.FormatMethodName(this.MethodBodyInfo), value2);
				}
				if (info is Type)
				{
					string fullName2 = ((Type)info).FullName;
					throw CreateTypeLoadException(this.FormatMethodName(this.MethodBodyInfo), fullName2);
				}
				// Members other than methods, fields and types fall back to a plain
				// SecurityException.
				throw new SecurityException(StringLookup.Get(-1350918219));
			}
		}
	}

	/// <summary>
	/// Calls ConvertAndPush with typeof(int).
	/// </summary>
	private static void PushInt32Type(ExecutionEngine engine, StackValue operand)
	{
		engine.ConvertAndPush(typeof(int));
	}

	/// <summary>
	/// Pops a value and pushes the result of NegateOperand for it.
	/// </summary>
	private static void PushTypeOfValue(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		engine.PushOperand(engine.NegateOperand(value));
	}

	/// <summary>
	/// Builds one StackValue for each declared parameter from the caller's arguments, which must
	/// hold at least as many elements as GetChildren returns. For object or nullable element types
	/// the declared type is kept; otherwise a non-null argument is tagged with its own runtime
	/// type. Slot 0 is wrapped in an ArgumentOperand when HasBitFour is false and the type resolved
	/// from GetOffset is a value type. Every locked parameter is wrapped as well, and InvokeMethod
	/// later unwraps these wrappers to copy results back.
	/// </summary>
	private StackValue[] ConvertArguments(object[] arguments)
	{
		Attempts[] array = this.MethodBodyInfo.GetChildren();
		int num = array.Length;
		StackValue[] array2 = new StackValue[num];
		for (int i = 0; i < num; i++)
		{
			object obj = arguments[i];
			Type type = this.ResolveType(array[i].RetryCount(), false);
			Type type2 = null;
			Type elementType = TypeHelper.GetNonArrayElementType(type);
			if (elementType == TypeHelper.ObjectType || TypeHelper.IsNullableType(elementType))
			{
				type2 = type;
			}
			else
			{
				type2 = ((obj != null) ? obj.GetType() : type);
			}
			// The ArgumentException is raised only for by-ref parameters whose value fits neither
			// the declared type nor its element type.
			if (obj != null && !type.IsAssignableFrom(type2) && type.IsByRef && !type.GetElementType().IsAssignableFrom(type2))
			{
				throw new ArgumentException(String.Format(StringLookup.Get(-1350921272), type2, type));
			}
			array2[i] = StackValue.Create(obj, type2);
		}
		if (!this.MethodBodyInfo.HasBitFour() && this.ResolveType(this.MethodBodyInfo.GetOffset(), false).IsValueType)
		{
			ArgumentOperand wrapper = new ArgumentOperand();
			wrapper.SetInner(array2[0]);
			array2[0] = wrapper;
		}
		for (int j = 0; j < num; j++)
		{
			if (array[j].IsLocked())
			{
				ArgumentOperand wrapper2 = new ArgumentOperand();
				wrapper2.SetInner(array2[j]);
				array2[j] = wrapper2;
			}
		}
		return array2;
	}

	/// <summary>
	/// Tests left &lt; right with unsigned semantics for integers: Int32 and Int64 bits are
	/// compared as uint and ulong, so -1 is not less than 0. An enum is converted to match the
	/// other side, and an Int32 on the right of an Int64 is widened. Doubles compare true when
	/// either side is NaN. Left kinds not listed return false.
	/// </summary>
	private static bool IsLessThan(StackValue left, StackValue right)
	{
		bool result = false;
		switch (left.GetKind())
		{
		case 10:
			if (right.GetKind() == 21)
			{
				return ExecutionEngine.IsLessThan(left, new Int32Node(Convert.ToInt32(((EnumOperand)right).GetValue())));
			}
			result = ((uint)((Int32Node)left).Value() < (uint)((Int32Node)right).Value());
			break;
		case 22:
			if (right.GetKind() == 21)
			{
				return ExecutionEngine.IsLessThan(left, new Int64Value(Convert.ToInt64(((EnumOperand)right).GetValue())));
			}
			if (right.GetKind() == 10)
			{
				return ExecutionEngine.IsLessThan(left, new Int64Value((long)((Int32Node)right).Value()));
			}
			result = ((ulong)((Int64Value)left).GetValue() < (ulong)((Int64Value)right).GetValue());
			break;
		case 21:
			// A left enum always becomes an Int64Value, and the recursion then widens an Int32 or
			// enum on the right.
			return ExecutionEngine.IsLessThan(new Int64Value(Convert.ToInt64(((EnumOperand)left).GetValue())), right);
		case 17:
		{
			double num = ((DoubleValue)left).GetValue();
			double value = ((DoubleValue)right).GetValue();
			// NaN on either side makes the result true, so 1.0 < NaN is true here, unlike the C# <
			// operator.
			result = (num < value || double.IsNaN(num) || double.IsNaN(value));
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Jumps to the operand's offset unless IsLessThan(left, right) holds. Because NaN counts as
	/// less, a comparison involving NaN never branches. With Int32 values left 5 and right 3, it
	/// branches.
	/// </summary>
	private static void BranchIfNotLess(ExecutionEngine engine, StackValue operand)
	{
		StackValue right = engine.PopOperand();
		if (!ExecutionEngine.IsLessThan(engine.PopOperand(), right))
		{
			uint offset = ((UInt32Operand)operand).GetValue();
			engine.SetPendingIndex(offset);
		}
	}

	/// <summary>
	/// Writes the popped value into the existing argument slot through Assign instead of replacing
	/// the slot object.
	/// </summary>
	private void StoreLocal2(int index)
	{
		StackValue value = this.PopOperand();
		this.Arguments[index].Assign(value);
	}

	/// <summary>
	/// Rounds through float before storing the value as a DoubleValue, so precision is lost: Int32
	/// 16777217 becomes 16777216. Int32 and Int64 values are read as signed here, enums as
	/// unsigned.
	/// </summary>
	private static void ConvertToSingle(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		float num;
		switch (value.GetKind())
		{
		case 10:
			num = (float)((Int32Node)value).Value();
			break;
		case 22:
			num = (float)((Int64Value)value).GetValue();
			break;
		case 21:
			num = (float)Convert.ToUInt64(((EnumOperand)value).GetValue());
			break;
		case 17:
			num = (float)((DoubleValue)value).GetValue();
			break;
		default:
			throw new InvalidOperationException();
		}
		DoubleValue result = new DoubleValue();
		result.SetValue((double)num);
		engine.PushOperand(result);
	}

	private static void PushZeroFloat(ExecutionEngine engine, StackValue operand)
	{
		engine.StoreLocal(0);
	}

	/// <summary>
	/// Converts integers as unsigned: Int32 -1 becomes 4294967295.0 and Int64 -1 becomes about
	/// 1.8e19. A DoubleValue input is not accepted and throws InvalidOperationException.
	/// </summary>
	private static void ConvertToDouble(ExecutionEngine engine, StackValue operand)
	{
		StackValue value = engine.PopOperand();
		double num;
		switch (value.GetKind())
		{
		case 10:
			num = (double)((uint)((Int32Node)value).Value());
			break;
		case 22:
			num = (double)((ulong)((Int64Value)value).GetValue());
			break;
		case 21:
			num = (double)Convert.ToUInt64(((EnumOperand)value).GetValue());
			break;
		default:
			throw new InvalidOperationException();
		}
		DoubleValue result = new DoubleValue();
		result.SetValue(num);
		engine.PushOperand(result);
	}

	/// <summary>
	/// Pops a value and pushes it as a UIntPtrValue. With checkOverflow set, negative integers and
	/// doubles outside the ulong range throw OverflowException. Without it the bits are
	/// reinterpreted, so Int32 -1 becomes 0xFFFFFFFF. Doubles are truncated toward zero.
	/// </summary>
	private void PushUIntPtr(bool checkOverflow)
	{
		StackValue operand = this.PopOperand();
		UIntPtr value;
		switch (operand.GetKind())
		{
		case 10:
			if (checkOverflow)
			{
				value = new UIntPtr(checked((uint)((Int32Node)operand).Value()));
			}
			else
			{
				value = new UIntPtr((uint)((Int32Node)operand).Value());
			}
			break;
		case 22:
			if (checkOverflow)
			{
				value = new UIntPtr(checked((ulong)((Int64Value)operand).GetValue()));
			}
			else
			{
				value = new UIntPtr((ulong)((Int64Value)operand).GetValue());
			}
			break;
		case 17:
			if (checkOverflow)
			{
				value = new UIntPtr(checked((ulong)((DoubleValue)operand).GetValue()));
			}
			else
			{
				value = new UIntPtr((ulong)((DoubleValue)operand).GetValue());
			}
			break;
		case 21:
			if (checkOverflow)
			{
				value = new UIntPtr(Convert.ToUInt64(((EnumOperand)operand).GetValue()));
			}
			else
			{
				value = new UIntPtr(Convert.ToUInt64(((EnumOperand)operand).GetValue()));
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		UIntPtrValue result = new UIntPtrValue();
		result.Value(value);
		this.PushOperand(result);
	}

	/// <summary>
	/// Calls LoadArgument with the UShortValue operand as the index.
	/// </summary>
	private static void PushEnumValue(ExecutionEngine engine, StackValue operand)
	{
		engine.LoadArgument((int)((UShortValue)operand).GetValue());
	}

	/// <summary>
	/// Shifts left by an Int32 count, after replacing an enum on either side with its integer
	/// value. C# masks the count to 5 bits for Int32 and 6 bits for Int64, so an Int32 shifted by
	/// 33 moves by 1. An Int64Value as the count is not accepted and throws.
	/// </summary>
	private StackValue ShiftLeft(StackValue left, StackValue right)
	{
		if (left.GetKind() == 10)
		{
			if (right.GetKind() == 10)
			{
				int value = ((Int32Node)left).Value();
				int shift = ((Int32Node)right).Value();
				return new Int32Node(value << shift);
			}
			if (right.GetKind() == 21)
			{
				return this.ShiftLeft(left, new Int32Node(Convert.ToInt32(right.GetObject())));
			}
		}
		if (left.GetKind() == 22)
		{
			if (right.GetKind() == 10)
			{
				long value = ((Int64Value)left).GetValue();
				int shift = ((Int32Node)right).Value();
				return new Int64Value(value << shift);
			}
			if (right.GetKind() == 21)
			{
				return this.ShiftLeft(left, new Int32Node(Convert.ToInt32(right.GetObject())));
			}
		}
		if (left.GetKind() == 21)
		{
			Type type = Enum.GetUnderlyingType(left.GetObject().GetType());
			if (type == typeof(long) || type == typeof(ulong))
			{
				return this.ShiftLeft(new Int64Value(Convert.ToInt64(left.GetObject())), right);
			}
			return this.ShiftLeft(new Int32Node(Convert.ToInt32(left.GetObject())), right);
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Runs the interpreted body once. The per-call fields argumentValues, Arguments and
	/// localValues are set before Run and cleared in the outer finally, even when Run throws. After
	/// Run, a return type equal to NullSentinelType or a false HasPendingValue() gives null.
	/// Otherwise the top value is assigned into a fresh value of the return type and returned
	/// through GetObject.
	/// </summary>
	private object InvokeMethod(object[] arguments, Type[] methodGenericArguments, Type[] typeGenericArguments, object[] values)
	{
		// The static constructor runs before any argument is converted.
		this.RunStaticConstructor();
		if (arguments == null)
		{
			// A null argument array is replaced by a shared empty array, and ConvertArguments
			// still indexes it once per declared parameter.
			arguments = EmptyArray<object>.Instance;
		}
		this.argumentValues = values;
		this.MethodGenericArguments = methodGenericArguments;
		this.TypeGenericArguments = typeGenericArguments;
		this.Arguments = this.ConvertArguments(arguments);
		this.localValues = this.PopArguments();
		object result;
		try
		{
			BufferedByteSource source = new BufferedByteSource(this.codeBytes);
			try
			{
				BinaryDataReader reader = this.CodeStream = new BinaryDataReader(source);
				try
				{
					// localCount is read from the source before execution. The resets that follow
					// start every run at offset 0, with no pending jump and isAborted cleared.
					this.localCount = (uint)((StreamBase)source).CloseResources();
					this.isAborted = false;
					this.pendingIndex = default(uint?);
					this.CurrentOffset = 0U;
					this.InstructionOffset = 0U;
					this.Run();
					this.PushFalse();
				}
				finally
				{
					if (reader != null)
					{
						((IDisposable)reader).Dispose();
					}
				}
			}
			finally
			{
				((IDisposable)source).Dispose();
			}
			Type type = this.ResolveType(this.MethodBodyInfo.GetLength(), false);
			if (type == NullSentinelType || !this.HasPendingValue())
			{
				result = null;
			}
			else
			{
				result = StackValue.Create(null, type).Assign(this.PopOperand()).GetObject();
			}
		}
		finally
		{
			// Locked parameters are copied back into the caller's array even on failure: each
			// wrapper's inner value is assigned into a fresh value of the by-ref element type and
			// stored as a plain object.
			for (int i = 0; i < this.MethodBodyInfo.GetChildren().Length; i++)
			{
				Attempts parameter = this.MethodBodyInfo.GetChildren()[i];
				if (parameter.IsLocked())
				{
					ArgumentOperand wrapper = (ArgumentOperand)this.Arguments[i];
					Type type2 = this.ResolveType(parameter.RetryCount(), false);
					arguments[i] = StackValue.Create(null, type2.GetElementType()).Assign(wrapper.GetInner()).GetObject();
				}
			}
			this.argumentValues = null;
			this.Arguments = null;
			this.localValues = null;
		}
		return result;
	}

	/// <summary>
	/// Calls StoreElement with typeof(int); the operand is not used.
	/// </summary>
	private static void PushInt32TypeAlt(ExecutionEngine engine, StackValue operand)
	{
		engine.StoreElement(typeof(int));
	}

	/// <summary>
	/// Reads a single Int32 from the reader into a new ExceptionClause, which advances the reader
	/// by four bytes.
	/// </summary>
	private ExceptionClause ReadAssemblyInfo(BinaryDataReader reader)
	{
		ExceptionClause clause = new ExceptionClause();
		clause.SetValue(reader.ReadInt32());
		return clause;
	}

	/// <summary>
	/// Calls JumpTo with a null first argument and the operand's UInt32 offset.
	/// </summary>
	private static void PushNullReference(ExecutionEngine engine, StackValue operand)
	{
		uint offset = ((UInt32Operand)operand).GetValue();
		engine.JumpTo(null, offset);
	}

	/// <summary>
	/// Calls StoreElement with typeof(ushort).
	/// </summary>
	private static void PushUInt16Type(ExecutionEngine engine, StackValue operand)
	{
		engine.StoreElement(typeof(ushort));
	}

	/// <summary>
	/// Calls ConvertTopToInt32(false); the operand is not used.
	/// </summary>
	private static void ClearPendingFlag(ExecutionEngine engine, StackValue operand)
	{
		engine.ConvertTopToInt32(false);
	}
}
