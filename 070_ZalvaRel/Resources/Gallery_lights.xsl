<?xml version="1.0" encoding="utf-8"?>
<!-- Shows a custom report: its title, then each content block as a table of name/value rows. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/Report">
    <html>
      <head>
        <title><xsl:value-of select="Details/Title"/></title>
      </head>
      <body>
        <h1><xsl:value-of select="Data/Title"/></h1>
        <xsl:for-each select="Data/Content">
          <table border="1">
            <xsl:for-each select=".//DataSchema">
              <tr>
                <xsl:for-each select="*">
                  <td><xsl:value-of select="."/></td>
                </xsl:for-each>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
