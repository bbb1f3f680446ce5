using System;
using BasicComponents.BasicDeviceModel.Parameter;

namespace BasicComponents.BasicDeviceModel.Presentation
{
    /// <summary>
    /// Base class of the presenters of integer parameters: bit length, hexadecimal and binary.
    /// </summary>
    public abstract class IntegerPresenter : NumericPresenter
    {
        private const string HexPostfix = "h";

        private const string BinPostfix = "b";

        private readonly IntegerParameter _integerParameter;

        protected IntegerPresenter(IntegerParameter parameter)
            : base(parameter)
        {
            _integerParameter = parameter;
        }

        /// <summary>
        /// The number of bits shown in binary and hexadecimal: the parameter's bit length.
        /// </summary>
        protected int CalculateBitLength()
        {
            return _integerParameter.BitLength;
        }

        /// <summary>
        /// Throws when the binary digits are more than the bit length.
        /// </summary>
        protected void VerifyBinaryBitLength(string binaryString)
        {
            if (binaryString.Length > CalculateBitLength())
            {
                throw new ArgumentOutOfRangeException("binaryString", binaryString, Resources.ValueExceedsBitLength);
            }
        }

        /// <summary>
        /// Throws when the hexadecimal value needs more bits than the bit length.
        /// </summary>
        protected void VerifyHexadecimalBitlength(string hexString)
        {
            ulong value = Convert.ToUInt64(hexString, 16);
            int bits = 0;
            while (value != 0)
            {
                value >>= 1;
                bits++;
            }
            if (bits > CalculateBitLength())
            {
                throw new ArgumentOutOfRangeException("hexString", hexString, Resources.ValueExceedsBitLength);
            }
        }

        /// <summary>
        /// Pads the binary digits with leading zeros up to the bit length.
        /// </summary>
        protected string FillBinaryStringWithZeroUpToBitLength(string binaryString)
        {
            return binaryString.PadLeft(CalculateBitLength(), '0');
        }

        protected static string AppendHexPostfix(string value)
        {
            return value + HexPostfix;
        }

        protected static string AppendBinPostfix(string value)
        {
            return value + BinPostfix;
        }
    }
}
