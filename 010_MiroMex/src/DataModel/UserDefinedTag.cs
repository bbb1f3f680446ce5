using System;
using MiroMex.Utility;

namespace MiroMex.DataModel
{
    /// <summary>
    /// ユーザ定義分類(UserDefinedTagテーブルの1行)
    /// </summary>
    public class UserDefinedTag : DataModelBase
    {
        public long TagID { get; set; }

        public string TagName { get; set; }

        /// <summary>
        /// Colour components are plain ints, and nothing here limits them to 0–255.
        /// </summary>
        public int TagColorR { get; set; }

        public int TagColorG { get; set; }

        public int TagColorB { get; set; }

        public bool DelFlg { get; set; }

        /// <summary>
        /// 複製する(editActionがあれば複製に適用する)
        /// </summary>
        public UserDefinedTag DeepCopy(Action<UserDefinedTag> editAction)
        {
            var copy = new UserDefinedTag
            {
                TagID = this.TagID,
                TagName = this.TagName,
                TagColorR = this.TagColorR,
                TagColorG = this.TagColorG,
                TagColorB = this.TagColorB,
                DelFlg = this.DelFlg
            };
            // The edit runs on the copy after every field is set, so it can override copied values
            // without touching this instance.
            editAction.HasValueAction(x => x(copy));
            return copy;
        }
    }
}
