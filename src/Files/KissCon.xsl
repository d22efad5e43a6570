<?xml version="1.0" encoding="utf-8"?>
<!-- KissCon: turns the XML of tvdatenDataSet (WriteXml) into an XMLTV file; the parameters come from Transform2Xmltv. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:d="http://tempuri.org/tvdatenDataSet.xsd" exclude-result-prefixes="d">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:param name="imagesRootPath" select="''"/>
  <xsl:param name="channelPostfix" select="''"/>
  <xsl:param name="generationDateTime" select="''"/>
  <xsl:param name="surroundCategoryChar" select="'|'"/>
  <xsl:param name="creditsDirector" select="'Regie'"/>
  <xsl:param name="creditsWriter" select="'Drehbuch'"/>
  <xsl:param name="creditsAdapter" select="'Vorlage'"/>
  <xsl:param name="creditsProducer" select="'Produktion'"/>
  <xsl:param name="creditsComposer" select="'Musik'"/>
  <xsl:param name="creditsEditor" select="'Schnitt'"/>
  <xsl:param name="creditsPresenter" select="'Moderation'"/>
  <xsl:param name="creditsCommentator" select="'Kommentar'"/>
  <xsl:param name="creditsGuest" select="'Gast'"/>
  <xsl:param name="creditsNoUser" select="'Kamera'"/>
  <xsl:param name="convertFSK" select="false()"/>
  <xsl:param name="fskTo" select="'MPAA'"/>
  <xsl:param name="fsk0To" select="'G'"/>
  <xsl:param name="fsk6To" select="'PG'"/>
  <xsl:param name="fsk12To" select="'PG-13'"/>
  <xsl:param name="fsk16To" select="'R'"/>
  <xsl:param name="fsk18To" select="'NC-17'"/>
  <xsl:param name="withPictures" select="true()"/>
  <xsl:param name="macroXmltvTitle" select="'{Sendung}'"/>
  <xsl:param name="macroXmltvSubTitle" select="'{Staffel}{Folge} {Originaltitel}'"/>
  <xsl:param name="macroXmltvDesc" select="'{Genre}{Land}{Jahr}{FSK}{Interessant}{Bewertungen}{Beschreibung}'"/>
  <xsl:param name="macroXmltvCategory" select="'{Genre}'"/>
  <xsl:param name="macroReplacePattern" select="'%'"/>
  <xsl:param name="macroGenreFormat" select="'% '"/>
  <xsl:param name="macroStaffelFormat" select="'S%'"/>
  <xsl:param name="macroFolgeFormat" select="'E%'"/>
  <xsl:param name="macroJahrFormat" select="'% '"/>
  <xsl:param name="macroLandFormat" select="'% '"/>
  <xsl:param name="macroFskFormat" select="'FSK % '"/>
  <xsl:param name="macroBewertungenFormat" select="'% '"/>
  <xsl:param name="macroInteressantFormat" select="'% '"/>
  <xsl:param name="macroFskMin" select="12"/>
  <xsl:param name="xmltvStarBarTrue" select="'*'"/>
  <xsl:param name="xmltvStarBarFalse" select="'-'"/>
  <xsl:param name="maxStarRating" select="10"/>
  <xsl:param name="useEitGenre" select="true()"/>

  <xsl:variable name="ws" select="' &#9;&#10;&#13;'"/>

  <xsl:template match="/">
    <tv generator-info-name="KissCon {$generationDateTime}">
      <xsl:for-each select="*/d:Sender">
        <channel id="{d:SenderKennung}{$channelPostfix}">
          <display-name><xsl:value-of select="d:SenderKennung"/></display-name>
        </channel>
      </xsl:for-each>
      <xsl:apply-templates select="*/d:TVDaten"/>
    </tv>
  </xsl:template>

  <xsl:template match="d:TVDaten">
    <xsl:variable name="stars"><xsl:call-template name="stars"/></xsl:variable>
    <xsl:variable name="subTitle"><xsl:call-template name="expand"><xsl:with-param name="format" select="$macroXmltvSubTitle"/></xsl:call-template></xsl:variable>
    <xsl:variable name="desc"><xsl:call-template name="expand"><xsl:with-param name="format" select="$macroXmltvDesc"/></xsl:call-template></xsl:variable>
    <xsl:variable name="category"><xsl:call-template name="expand"><xsl:with-param name="format" select="$macroXmltvCategory"/></xsl:call-template></xsl:variable>
    <xsl:variable name="credits">
      <xsl:call-template name="credits"><xsl:with-param name="list" select="d:Regie"/><xsl:with-param name="kind" select="'director'"/><xsl:with-param name="all" select="true()"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'director'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'actor'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'writer'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'adapter'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'producer'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'composer'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'editor'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'presenter'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'commentator'"/></xsl:call-template>
      <xsl:call-template name="credits"><xsl:with-param name="kind" select="'guest'"/></xsl:call-template>
    </xsl:variable>
    <programme channel="{d:SenderKennung}{$channelPostfix}">
      <xsl:attribute name="start"><xsl:call-template name="time"><xsl:with-param name="t" select="d:Beginn"/></xsl:call-template></xsl:attribute>
      <xsl:attribute name="stop"><xsl:call-template name="time"><xsl:with-param name="t" select="d:Ende"/></xsl:call-template></xsl:attribute>
      <title><xsl:call-template name="expand"><xsl:with-param name="format" select="$macroXmltvTitle"/></xsl:call-template></title>
      <xsl:if test="string($subTitle) != ''"><sub-title><xsl:value-of select="$subTitle"/></sub-title></xsl:if>
      <xsl:if test="string($desc) != ''"><desc><xsl:value-of select="$desc"/></desc></xsl:if>
      <xsl:if test="string($credits) != ''"><credits><xsl:copy-of select="$credits"/></credits></xsl:if>
      <xsl:if test="normalize-space(d:Herstellungsjahr) != ''"><date><xsl:value-of select="normalize-space(d:Herstellungsjahr)"/></date></xsl:if>
      <xsl:choose>
        <xsl:when test="$useEitGenre and normalize-space(d:KodiGenre) != ''"><category><xsl:value-of select="d:KodiGenre"/></category></xsl:when>
        <xsl:when test="string($category) != ''"><category><xsl:value-of select="concat($surroundCategoryChar, $category, $surroundCategoryChar)"/></category></xsl:when>
      </xsl:choose>
      <xsl:if test="$withPictures and normalize-space(d:Bilddateiname) != ''">
        <icon>
          <xsl:attribute name="src">
            <xsl:choose>
              <xsl:when test="starts-with(d:Bilddateiname, 'http')"><xsl:value-of select="d:Bilddateiname"/></xsl:when>
              <xsl:otherwise><xsl:value-of select="concat($imagesRootPath, '/', d:Bilddateiname)"/></xsl:otherwise>
            </xsl:choose>
          </xsl:attribute>
        </icon>
      </xsl:if>
      <xsl:if test="normalize-space(d:Herstellungsland) != ''"><country><xsl:value-of select="d:Herstellungsland"/></country></xsl:if>
      <xsl:if test="d:HatSerienInfo = 'true'">
        <episode-num system="xmltv_ns">
          <xsl:if test="d:Staffel &gt; 0"><xsl:value-of select="d:Staffel - 1"/></xsl:if>
          <xsl:text>.</xsl:text>
          <xsl:if test="d:Folge &gt; 0"><xsl:value-of select="d:Folge - 1"/></xsl:if>
          <xsl:text>.</xsl:text>
        </episode-num>
      </xsl:if>
      <xsl:if test="normalize-space(d:FSK) != ''">
        <xsl:variable name="fsk" select="normalize-space(d:FSK)"/>
        <xsl:choose>
          <xsl:when test="$convertFSK">
            <rating system="{$fskTo}">
              <value>
                <xsl:choose>
                  <xsl:when test="$fsk = '0'"><xsl:value-of select="$fsk0To"/></xsl:when>
                  <xsl:when test="$fsk = '6'"><xsl:value-of select="$fsk6To"/></xsl:when>
                  <xsl:when test="$fsk = '12'"><xsl:value-of select="$fsk12To"/></xsl:when>
                  <xsl:when test="$fsk = '16'"><xsl:value-of select="$fsk16To"/></xsl:when>
                  <xsl:when test="$fsk = '18'"><xsl:value-of select="$fsk18To"/></xsl:when>
                  <xsl:otherwise><xsl:value-of select="$fsk"/></xsl:otherwise>
                </xsl:choose>
              </value>
            </rating>
          </xsl:when>
          <xsl:otherwise><rating system="FSK"><value><xsl:value-of select="$fsk"/></value></rating></xsl:otherwise>
        </xsl:choose>
      </xsl:if>
      <xsl:if test="$stars &gt; 0">
        <star-rating><value><xsl:value-of select="concat($stars, '/', $maxStarRating)"/></value></star-rating>
      </xsl:if>
    </programme>
  </xsl:template>

  <!-- DataSet DateTime text (offset +hh:mm, Z or none; fractional seconds allowed) to "yyyyMMddHHmmss +hhmm". -->
  <xsl:template name="time">
    <xsl:param name="t"/>
    <xsl:variable name="rest" select="substring($t, 20)"/>
    <xsl:value-of select="concat(substring($t, 1, 4), substring($t, 6, 2), substring($t, 9, 2), substring($t, 12, 2), substring($t, 15, 2), substring($t, 18, 2), ' ')"/>
    <xsl:choose>
      <xsl:when test="contains($rest, '+')"><xsl:value-of select="concat('+', translate(substring-after($rest, '+'), ':', ''))"/></xsl:when>
      <xsl:when test="contains($rest, '-')"><xsl:value-of select="concat('-', translate(substring-after($rest, '-'), ':', ''))"/></xsl:when>
      <xsl:otherwise>+0000</xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Stars from Interessant: TheMovieDB votes are stored negated and times ten; at most maxStarRating. -->
  <xsl:template name="stars">
    <xsl:variable name="i" select="number(d:Interessant)"/>
    <xsl:variable name="n">
      <xsl:choose>
        <xsl:when test="$i &lt; 0"><xsl:value-of select="round(-$i div 10)"/></xsl:when>
        <xsl:when test="$i &gt; 0"><xsl:value-of select="$i"/></xsl:when>
        <xsl:otherwise>0</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:choose>
      <xsl:when test="$n &gt; $maxStarRating"><xsl:value-of select="$maxStarRating"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="$n"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Expands a field format: {Name} becomes its macro or the column's text; the result is trimmed. -->
  <xsl:template name="expand">
    <xsl:param name="format"/>
    <xsl:variable name="text"><xsl:call-template name="expandPart"><xsl:with-param name="format" select="$format"/></xsl:call-template></xsl:variable>
    <xsl:call-template name="trim"><xsl:with-param name="s" select="string($text)"/></xsl:call-template>
  </xsl:template>

  <xsl:template name="expandPart">
    <xsl:param name="format"/>
    <xsl:choose>
      <xsl:when test="contains($format, '{') and contains(substring-after($format, '{'), '}')">
        <xsl:value-of select="substring-before($format, '{')"/>
        <xsl:call-template name="macro"><xsl:with-param name="name" select="substring-before(substring-after($format, '{'), '}')"/></xsl:call-template>
        <xsl:call-template name="expandPart"><xsl:with-param name="format" select="substring-after(substring-after($format, '{'), '}')"/></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$format"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="macro">
    <xsl:param name="name"/>
    <xsl:choose>
      <xsl:when test="$name = 'Genre'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroGenreFormat"/><xsl:with-param name="value" select="d:Genre"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Staffel'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroStaffelFormat"/><xsl:with-param name="value" select="d:Staffel[../d:HatSerienInfo = 'true']"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Folge'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroFolgeFormat"/><xsl:with-param name="value" select="d:Folge[../d:HatSerienInfo = 'true']"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Jahr'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroJahrFormat"/><xsl:with-param name="value" select="d:Herstellungsjahr"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Land'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroLandFormat"/><xsl:with-param name="value" select="d:Herstellungsland"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'FSK'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroFskFormat"/><xsl:with-param name="value" select="d:FSK[. &gt;= $macroFskMin]"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Bewertungen'"><xsl:call-template name="format"><xsl:with-param name="format" select="$macroBewertungenFormat"/><xsl:with-param name="value" select="d:Bewertungen"/></xsl:call-template></xsl:when>
      <xsl:when test="$name = 'Interessant'">
        <xsl:variable name="stars"><xsl:call-template name="stars"/></xsl:variable>
        <xsl:if test="$stars &gt; 0">
          <xsl:variable name="bar">
            <xsl:call-template name="repeat"><xsl:with-param name="s" select="$xmltvStarBarTrue"/><xsl:with-param name="n" select="$stars"/></xsl:call-template>
            <xsl:call-template name="repeat"><xsl:with-param name="s" select="$xmltvStarBarFalse"/><xsl:with-param name="n" select="$maxStarRating - $stars"/></xsl:call-template>
          </xsl:variable>
          <xsl:call-template name="format"><xsl:with-param name="format" select="$macroInteressantFormat"/><xsl:with-param name="value" select="string($bar)"/></xsl:call-template>
        </xsl:if>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="*[local-name() = $name]"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- A macro's format with each macroReplacePattern replaced by the value; nothing when the value is empty. -->
  <xsl:template name="format">
    <xsl:param name="format"/>
    <xsl:param name="value"/>
    <xsl:if test="normalize-space($value) != ''">
      <xsl:call-template name="replace"><xsl:with-param name="text" select="$format"/><xsl:with-param name="value" select="string($value)"/></xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template name="replace">
    <xsl:param name="text"/>
    <xsl:param name="value"/>
    <xsl:choose>
      <xsl:when test="$macroReplacePattern != '' and contains($text, $macroReplacePattern)">
        <xsl:value-of select="concat(substring-before($text, $macroReplacePattern), $value)"/>
        <xsl:call-template name="replace"><xsl:with-param name="text" select="substring-after($text, $macroReplacePattern)"/><xsl:with-param name="value" select="$value"/></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$text"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="repeat">
    <xsl:param name="s"/>
    <xsl:param name="n"/>
    <xsl:if test="$n &gt; 0">
      <xsl:value-of select="$s"/>
      <xsl:call-template name="repeat"><xsl:with-param name="s" select="$s"/><xsl:with-param name="n" select="$n - 1"/></xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template name="trim">
    <xsl:param name="s"/>
    <xsl:choose>
      <xsl:when test="normalize-space($s) = ''"/>
      <xsl:when test="contains($ws, substring($s, 1, 1))"><xsl:call-template name="trim"><xsl:with-param name="s" select="substring($s, 2)"/></xsl:call-template></xsl:when>
      <xsl:when test="contains($ws, substring($s, string-length($s), 1))"><xsl:call-template name="trim"><xsl:with-param name="s" select="substring($s, 1, string-length($s) - 1)"/></xsl:call-template></xsl:when>
      <xsl:otherwise><xsl:value-of select="$s"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Writes the entries of a "Name (Rolle), Name (Rolle)" list that belong to the credit element kind; with all every entry does. -->
  <xsl:template name="credits">
    <xsl:param name="list" select="d:Darsteller"/>
    <xsl:param name="kind"/>
    <xsl:param name="all" select="false()"/>
    <xsl:variable name="rest" select="normalize-space($list)"/>
    <xsl:if test="$rest != ''">
      <xsl:variable name="entry">
        <xsl:choose>
          <xsl:when test="contains($rest, ', ')"><xsl:value-of select="substring-before($rest, ', ')"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="$rest"/></xsl:otherwise>
        </xsl:choose>
      </xsl:variable>
      <xsl:variable name="hasRole" select="contains($entry, ' (') and substring($entry, string-length($entry)) = ')'"/>
      <xsl:variable name="name">
        <xsl:choose>
          <xsl:when test="$hasRole"><xsl:value-of select="substring-before($entry, ' (')"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="$entry"/></xsl:otherwise>
        </xsl:choose>
      </xsl:variable>
      <xsl:variable name="role">
        <xsl:if test="$hasRole">
          <xsl:variable name="inner" select="substring-after($entry, ' (')"/>
          <xsl:value-of select="normalize-space(substring($inner, 1, string-length($inner) - 1))"/>
        </xsl:if>
      </xsl:variable>
      <xsl:variable name="entryKind">
        <xsl:choose>
          <xsl:when test="$all"><xsl:value-of select="$kind"/></xsl:when>
          <xsl:when test="$role = ''">actor</xsl:when>
          <xsl:when test="$role = $creditsNoUser"/>
          <xsl:when test="$role = $creditsDirector">director</xsl:when>
          <xsl:when test="$role = $creditsWriter">writer</xsl:when>
          <xsl:when test="$role = $creditsAdapter">adapter</xsl:when>
          <xsl:when test="$role = $creditsProducer">producer</xsl:when>
          <xsl:when test="$role = $creditsComposer">composer</xsl:when>
          <xsl:when test="$role = $creditsEditor">editor</xsl:when>
          <xsl:when test="$role = $creditsPresenter">presenter</xsl:when>
          <xsl:when test="$role = $creditsCommentator">commentator</xsl:when>
          <xsl:when test="$role = $creditsGuest">guest</xsl:when>
          <xsl:otherwise>actor</xsl:otherwise>
        </xsl:choose>
      </xsl:variable>
      <xsl:if test="$entryKind = $kind and $name != ''">
        <xsl:element name="{$kind}">
          <xsl:if test="$kind = 'actor' and $role != ''"><xsl:attribute name="role"><xsl:value-of select="$role"/></xsl:attribute></xsl:if>
          <xsl:value-of select="$name"/>
        </xsl:element>
      </xsl:if>
      <xsl:call-template name="credits">
        <xsl:with-param name="list" select="substring-after($rest, ', ')"/>
        <xsl:with-param name="kind" select="$kind"/>
        <xsl:with-param name="all" select="$all"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
