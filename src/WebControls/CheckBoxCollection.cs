/*
 * Typed list of CheckBox controls on CollectionBase: Add and Remove pass through to the inner
 * list, and the indexer casts back.
 */
namespace NorteNor.Modules.xBlog.WebControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using System.Web.UI.WebControls;

    /// <summary>
    /// 复选框集合
    /// </summary>
    public class CheckBoxCollection : System.Collections.CollectionBase
    {
        public void Add(CheckBox checkbox)
        {
            List.Add(checkbox);
        }

        public void Remove(CheckBox checkbox)
        {
            List.Remove(checkbox);
        }

        public CheckBox this[int Index]
        {
            get
            {
                // Reading outside 0..Count-1 returns null instead of throwing; writing relies on
                // the inner list's own range check.
                if ((Index >= 0) && (Index < Count))
                    return ((CheckBox)List[Index]);
                return null;
            }
            set
            {
                List[Index] = value;
            }
        }
    }

}
