<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />

  <xsl:template match="/changelog">
    <html>
      <head>
        <title><xsl:value-of select="metaset/meta[@name='product_name']" /></title>
      </head>
      <body>
        <h1><xsl:value-of select="metaset/meta[@name='product_name']" /></h1>
        <p>Latest version: <xsl:value-of select="metaset/meta[@name='product_latestversion']" /></p>
        <xsl:apply-templates select="data/changeset" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="changeset">
    <h2><xsl:value-of select="metaset/meta[@name='product_version']" /></h2>
    <p>
      Published: <xsl:value-of select="metaset/meta[@name='product_published']" />
      <xsl:text> </xsl:text>
      <a href="{metaset/meta[@name='download_url']}">Download</a>
    </p>
    <table>
      <tr><th>Type</th><th>Severity</th><th>Track ID</th><th>Description</th></tr>
      <xsl:for-each select="changes/change">
        <tr>
          <td><xsl:value-of select="type" /></td>
          <td><xsl:value-of select="severity" /></td>
          <td><xsl:value-of select="trackid" /></td>
          <td><xsl:value-of select="description" /></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
