// Stand-in for the commercial DevExpress date editor, which no registry serves: only the
// members the report page calls. It renders a text input showing Value in EditFormatString
// and, on postback, reads the posted text back with that format.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        public string EditFormatString
        {
            get { return (string)ViewState["EditFormatString"] ?? "d"; }
            set { ViewState["EditFormatString"] = value; }
        }

        public object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (Value != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Value, ((DateTime)Value).ToString(EditFormatString));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            DateTime posted;
            if (DateTime.TryParseExact(postCollection[postDataKey], EditFormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out posted))
                Value = posted;
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
