/*
 * Builds exponent and logarithm tables for the field of 2^degree elements so products become sums
 * of logarithms modulo MaxExponent. ComputeValueCounts reads both tables, and Clone copies them so
 * copies share no arrays.
 */
using System;

internal class GaloisField : ICloneable
{
	public ushort[] ExpTable;

	public ushort[] LogTable;

	public uint Degree;

	public uint Size;

	public uint MaxExponent;

	public GaloisField(uint degree, uint polynomial)
	{
		Degree = degree;
		Size = 1u << (int)degree;
		MaxExponent = (1u << (int)degree) - 1u;
		LogTable = new ushort[1 << (int)degree];
		ExpTable = new ushort[1 << (int)degree];
		// Setting the top bit lets XOR clear the overflow after doubling, e.g. degree 2,
		// polynomial 3 gives 7, so 2*2=4 reduces to 3.
		polynomial |= Size;
		uint num = 1u;
		for (uint num2 = 0u; num2 < MaxExponent; num2++)
		{
			LogTable[(int)num] = (ushort)num2;
			ExpTable[(int)num2] = (ushort)num;
			num *= 2u;
			if ((num & Size) != 0)
			{
				num ^= polynomial;
			}
		}
		// Zero has no logarithm, so MaxExponent stands in for it, and ExpTable at that index stays
		// 0.
		LogTable[0] = (ushort)MaxExponent;
	}

	protected GaloisField(GaloisField other)
	{
		ExpTable = (ushort[])other.ExpTable.Clone();
		LogTable = (ushort[])other.LogTable.Clone();
		Degree = other.Degree;
		Size = other.Size;
		MaxExponent = other.MaxExponent;
	}

	~GaloisField()
	{
	}

	public uint[] ComputeValueCounts()
	{
		uint[] array = new uint[(int)Size];
		uint num = 1u;
		uint num2;
		uint num3;
		uint num4;
		for (; num < Size; num += 1)
		{
			array[(int)num] = 2u;
		}
		for (num = 1u; num < Size; num += 1)
		{
			num2 = LogTable[(int)num];
			// Cube of num, found by tripling its logarithm.
			num4 = ExpTable[(int)(3u * num2 % MaxExponent)];
			array[(int)num4] += 2u;
			for (num3 = 1u; num3 < num; num3 += 1)
			{
				// Adds logarithms to get num3 times (num^num3); neither factor is zero since num3
				// differs from num.
				uint num5 = (uint)LogTable[(int)num3] + (uint)LogTable[(int)(num ^ num3)];
				if (num5 >= MaxExponent)
				{
					num5 -= MaxExponent;
				}
				uint num6 = num4 ^ ExpTable[(int)num5];
				array[(int)num6] += 1u;
			}
			for (num3 = num + 1u; num3 < Size; num3 += 1)
			{
				uint num7 = (uint)LogTable[(int)num3] + (uint)LogTable[(int)(num ^ num3)];
				if (num7 >= MaxExponent)
				{
					num7 -= MaxExponent;
				}
				uint num8 = num4 ^ ExpTable[(int)num7];
				array[(int)num8] += 1u;
			}
		}
		return array;
	}

	public object Clone()
	{
		return new GaloisField(this);
	}
}
