-- Stand-in for TV Movie ClickFinder's Jet database tvdaten.mdb: makes an SQLite file with the
-- tables TVDaten and Sender and the columns KissCon reads (sqlite3 tvdaten.mdb < tvdaten.sql).
CREATE TABLE Sender (SenderKennung TEXT);
CREATE TABLE TVDaten (
    SenderKennung TEXT, Sendung TEXT, Beginn DATETIME, Ende DATETIME, Originaltitel TEXT,
    Genre TEXT, Kategorietext TEXT, Keywords TEXT, Interessant INTEGER NOT NULL DEFAULT 0,
    Film BIT NOT NULL DEFAULT 0, Bilddateiname TEXT, Dauer TEXT, Herstellungsjahr TEXT,
    Herstellungsland TEXT, Beschreibung TEXT, FSK INTEGER NOT NULL DEFAULT 0, Bewertungen TEXT,
    Regie TEXT, Darsteller TEXT);

INSERT INTO Sender (SenderKennung) VALUES ('ARD'), ('VIVA');

INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Originaltitel, Genre, Kategorietext,
    Keywords, Interessant, Film, Bilddateiname, Dauer, Herstellungsjahr, Herstellungsland,
    Beschreibung, FSK, Bewertungen, Regie, Darsteller)
VALUES
    ('ARD', 'Der Name der Rose', '2026-12-14 20:15:00', '2026-12-14 22:25:00', 'The Name of the Rose',
     'Krimi', 'Spielfilm', 'Film', 3, 1, 'tvm-4711-1234567.jpg', '130 min', '1986', 'D/F/I',
     'In einer Benediktinerabtei klärt ein Franziskanermönch eine Reihe rätselhafter Todesfälle auf.',
     16, 'Spannung=3;Anspruch=2', 'Jean-Jacques Annaud',
     'Sean Connery (William von Baskerville), Christian Slater (Adson von Melk)'),
    ('ARD', 'Großstadtrevier', '2026-12-14 18:50:00', '2026-12-14 19:40:00', 'Schwarze Schafe',
     'Krimi', 'Serie', 'Serie', 0, 0, NULL, '50 min', '2008', 'D',
     'Ein Fall im Hafen.<br><br>Dies ist die 3. Episode der 2. Staffel.', 12, NULL, NULL, NULL),
    ('ARD', 'Großstadtrevier', '2026-12-15 18:50:00', '2026-12-15 19:40:00', 'S02E04 Neue Wege',
     'Krimi', 'Serie', 'Serie', 0, 0, NULL, '50 min', '2008', 'D',
     'Auf dem Revier beginnt eine neue Zeit.', 12, NULL, NULL, NULL);

INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Genre, Keywords, Dauer)
VALUES
    ('VIVA', 'Musikvideos', '2026-12-15 02:00:00', '2026-12-15 04:00:00', 'Musik', '', '120 min'),
    ('VIVA', 'Sendepause', '2026-12-15 04:00:00', '2026-12-15 06:00:00', '', '', NULL);
