using System;

namespace BasicComponents.BasicDeviceModel.Parameter
{
    /// <summary>
    /// Base class for all integer parameters.
    /// </summary>
    public abstract class IntegerParameter : NumericParameter
    {
        // --------------------------------------------------------------- Fields

        private UInt16 _bitLength;

        // -------------------------------------------------------- Constructors

        /// <summary>
        /// Initializes the new instance of <see cref="IntegerParameter"/>.
        /// </summary>
        protected IntegerParameter()
        {
            // 64 is the widest width the BitLength setter accepts, so every ulong value fits by
            // default.
            _bitLength = 64;
        }

        // ----------------------------------------------------------- Properties

        /// <summary>
        /// The Bit length of the integer value. The default value is 64.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The allowed bitlengths depends on the actual implementation.
        /// This property allows to adjust it at design time.
        /// </para>
        /// </remarks>
        public UInt16 BitLength
        {
            get { return _bitLength; }
            set 
            {
                // Valid range is 1 to 64; 0 is rejected because hex and binary formatting need at
                // least one bit.
                if (value > 0 && 
                    value <= 64)
                {
                    _bitLength = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("value",
                                                          value,
                                                          Resources.InvalidBitlengthSpecified);
                }
            }
        }
    }
}
