/*
 * Holds the allowed extensions as one comma-separated string, written without leading dots.
 */
namespace TabsStudioAutoOpener
{
    public class Options
    {
        public string allowedExtensions = "asax,ascx,aspx,c,cpp,cs,h,hpp,html,inl,js,svc,vb,xaml,master,settings,asax.cs,ascx.cs,aspx.cs,aspx.vb,svc.cs,xaml.cs,xaml.vb,master.cs";

        public Options()
        {
        }
    }
}
