/*
 * Keeps string settings in an XML file, Settings.xml under the local application data folder, as
 * the text of child elements of a root Settings element. LoadSettings must run before GetSetting
 * or SetSetting, because it creates the document. Read and write failures are swallowed, so a
 * missing or unreadable file just yields an empty set, and an unsaved change is lost silently.
 */
using System;
using System.IO;
using System.Xml;
using SoftActivate.Licensing;

internal class Settings
{
    private XmlDocument xmlDocument;

    private readonly string FileReadPath;

    public Settings ()
    {
        this.FileReadPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + AppDetails.DataSubfolder + "\\Settings.xml";
    }

    public void LoadSettings ()
    {
        try
        {
            this.xmlDocument = new XmlDocument();
            this.xmlDocument.Load( this.FileReadPath );
        }
        catch ( Exception )
        {
        }

        // After a failed load the new document is empty, so the root is added here.
        if ( this.xmlDocument.SelectSingleNode( "/Settings" ) == null )
        {
            this.xmlDocument.AppendChild( this.xmlDocument.CreateElement( "Settings" , null ) );
        }
    }

    public void Save ()
    {
        try
        {
            string path = Path.GetDirectoryName( this.FileReadPath );
            if ( !System.IO.Directory.Exists( path ) )
            {
                System.IO.Directory.CreateDirectory( path );
            }
            this.xmlDocument.Save( this.FileReadPath );
        }
        catch ( Exception )
        {
        }
    }

    public string GetSetting ( string name )
    {
        // A missing setting returns null rather than an empty string.
        XmlNode xmlNode = this.xmlDocument.SelectSingleNode( "/Settings/" + name );

        if ( xmlNode == null )
        {
            return null;
        }

        return xmlNode.InnerText;
    }

    public void SetSetting ( string name , string value )
    {
        XmlNode xmlNode = this.xmlDocument.SelectSingleNode( "/Settings/" + name );

        if ( xmlNode != null )
        {
            xmlNode.InnerText = value;
            return;
        }

        xmlNode = this.xmlDocument.CreateNode( XmlNodeType.Element , name , null );

        xmlNode.InnerText = value;
        this.xmlDocument.DocumentElement.SelectSingleNode( "/Settings" ).AppendChild( xmlNode );
    }
}
