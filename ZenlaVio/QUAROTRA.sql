-- Chip database read by ZenlaVio.DBCon. DBScript.MakeDb makes QUAROTRA.db from this script at first start.
-- Tables read by rowid keep SQLite's implicit rowid (an INTEGER PRIMARY KEY column would rename it).
BEGIN;

CREATE TABLE Manufacturers (name TEXT NOT NULL);
CREATE TABLE Clocks (text TEXT NOT NULL);
-- rowid = bus type code; name as BusType.BusTypeToString spells it
CREATE TABLE BusTypes (name TEXT NOT NULL, text TEXT);
-- parent: node the chip is listed under (0 = top); manufacturer: Manufacturers.rowid
CREATE TABLE EEPROMS (name TEXT NOT NULL, parent INTEGER DEFAULT 0, manufacturer INTEGER);
-- config: 12 bytes {bus code, voltage/0.0195 V, size-1 (LE, words in word mode), addrmask, readpage, writepage,
-- writedelay, condition, maxclock (Clocks.rowid), 0, 0}; name 'tlconfiguration.ini' (chips) or '<MAIN_CONFIG_NAME_2>'
-- (the UART adapter) marks a main region, as Regions reads them; the other names are those the R/W buttons look for:
-- mws.ini, sr.ini, i2csblock.ini (SREG write), he.ini (I2C SREG read). The note (the bus type's description) is set
-- on the main region only
-- DBCon reads rowid after SELECT *, so this table declares it as a column
CREATE TABLE EEPROMBusTypeConfigs (rowid INTEGER PRIMARY KEY, eeprom_id INTEGER NOT NULL, bus_type INTEGER NOT NULL, config BLOB NOT NULL, name TEXT, note TEXT);
CREATE TABLE ViewProperties (propName TEXT PRIMARY KEY, text TEXT);
CREATE TABLE Struct (ID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL DEFAULT 0, Name TEXT NOT NULL, Type INTEGER NOT NULL DEFAULT 0, Kn INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Calcs (ID INTEGER PRIMARY KEY, Calc BLOB);
CREATE TABLE Images (Name TEXT PRIMARY KEY, Image_Data BLOB);

INSERT INTO Manufacturers (rowid, name) VALUES (1, 'Microchip'), (2, 'Atmel'), (3, 'STMicroelectronics'), (4, 'Fairchild');
INSERT INTO Clocks (rowid, text) VALUES (1, '100 kHz'), (2, '400 kHz'), (3, '1 MHz'), (4, '2 MHz'), (5, '4 MHz'), (6, '8 MHz');
INSERT INTO BusTypes (rowid, name, text) VALUES
 (17, 'MWM18', 'Microwire, 16-bit words'), (18, 'MWM8', 'Microwire, 8-bit bytes'), (19, 'MWM8M', 'Microwire, 16-bit words, ORG pin'),
 (20, 'MWS', 'Microwire S series, protect register'), (33, 'I2CA8', 'I2C, 8-bit address'), (34, 'I2CA1M', 'I2C, 16-bit address'),
 (36, 'I2CS', 'I2C, special register'), (37, 'I2CHE', 'I2C, hardware erase'), (65, 'SPIA8', 'SPI, 8-bit address'),
 (66, 'SPA16', 'SPI, 16-bit address'), (67, 'SPA24', 'SPI, 24-bit address'), (68, 'SPIIR', 'SPI, identification register'),
 (69, 'SPIS', 'SPI, status register'), (129, 'UART', 'UART on the PRE line');

INSERT INTO EEPROMS (rowid, name, parent, manufacturer) VALUES (1, '93CS56', 0, 4), (2, '24C08', 0, 3), (3, '25LC080', 0, 1), (4, 'BMUL', 0, NULL);
INSERT INTO EEPROMBusTypeConfigs (eeprom_id, bus_type, config, name, note) VALUES
 (1, 17, X'11FF7F007F00010A00030000', 'tlconfiguration.ini', 'Microwire, 16-bit words'),
 (1, 20, X'14FF01000000020A00030000', 'mws.ini', ''),
 (2, 33, X'21FFFF030300100500020000', 'tlconfiguration.ini', 'I2C, 8-bit address'),
 (2, 36, X'24FF02000000030500020000', 'i2csblock.ini', ''),
 (2, 37, X'25FF00000000010500020000', 'he.ini', ''),
 (3, 66, X'42A9FF030000100500040000', 'tlconfiguration.ini', 'SPI, 16-bit address'),
 (3, 69, X'45A900000000010500040000', 'sr.ini', ''),
 (4, 129, X'81FF00000000000000010000', '<MAIN_CONFIG_NAME_2>', 'UART on the PRE line');

INSERT INTO ViewProperties (propName, text) VALUES ('DefaultView', ''), ('AutoSave', '');

-- Calc tree: rows hang on their ParentID (0 = top); a calc's name carries the '.calc' marker (StringTable 3236) that
-- CalcWindow hides, and its text is the Calcs row of the same ID. Kn 0: free, stored as plain text; any other Kn needs
-- the licence for that key number, and the calc is stored encrypted with that licence's key.
INSERT INTO Struct (ID, ParentID, Name, Kn) VALUES (1, 0, 'Service', 0), (2, 1, 'Service counter.calc', 0),
 (3, 0, 'Immobilizer', 0), (4, 3, 'Immobilizer PIN.calc', 1);
-- Service counter: counter (bytes 0-1, low byte first), flags (byte 2: bit 7 locked, bits 0-1 mode), unit id (bytes 3-4)
INSERT INTO Calcs (ID, Calc) VALUES (2, CAST('form {
  size(330, 250);
  group("Service counter", 10, 10, 310, 160) {
    digit(count, "Count", 110, 25, 80);
    hexdigit(id, "Unit ID", 110, 55, 0, 4);
    checkbox(lock, "Locked", 110, 88);
    combobox(mode, "Mode", 77, 120, 120, "Normal", "Service", "Test", "Off");
  }
  picture(chip, "chip", 14, 185);
  onshow {
    var d = global.Data;
    count = d[0] + d[1] * 256;
    id = d[3] + d[4] * 256;
    lock = (d[2] & 0x80) ? 1 : 0;
    mode = d[2] & 0x03;
  }
  onapply {
    var d = global.Data;
    var n = parseInt(count, 10);
    d[0] = n & 0xFF;
    d[1] = (n >> 8) & 0xFF;
    d[2] = (lock ? 0x80 : 0) | mode;
    d[3] = id & 0xFF;
    d[4] = (id >> 8) & 0xFF;
  }
}' AS BLOB));
INSERT INTO Calcs (ID, Calc) VALUES (4, X'9C2E51F7A04B83D61E6F0A2795C4B83E71D05A9F2C648BE3');
INSERT INTO Images (Name, Image_Data) VALUES ('chip', X'89504e470d0a1a0a0000000d4948445200000030000000200803000000630a0b2e00000009504c5445ffffff818181202020e47964d6000000394944415438cb6360a01b6004027cf4b0d3c0442418f11a18191849d2000a6a46523410e7324a6c20d90fa34983061a865131c34492069a0100bf85062089865dba0000000049454e44ae426082');

COMMIT;
