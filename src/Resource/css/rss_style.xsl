<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/rss/channel">
    <html>
      <head><title><xsl:value-of select="title" /></title></head>
      <body>
        <h1><a href="{link}"><xsl:value-of select="title" /></a></h1>
        <p><xsl:value-of select="description" /></p>
        <xsl:for-each select="item">
          <h2><a href="{link}"><xsl:value-of select="title" /></a></h2>
          <p><xsl:value-of select="pubDate" /></p>
          <div><xsl:value-of select="description" disable-output-escaping="yes" /></div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
