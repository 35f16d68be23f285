-- Stand-in table of the maker's Principal module (not part of this library): the history entries that the objects on
-- HistoricoBusinessBase write (stubs/Principal/HistoricoBusinessBase.cs).

CREATE TABLE Principal_Historicos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Objeto VARCHAR(100) NOT NULL,
    ObjetoId VARCHAR(100) NOT NULL,
    Operacao VARCHAR(20) NOT NULL,
    Propriedade VARCHAR(100) NOT NULL,
    Informacao TEXT NOT NULL,
    Usuario VARCHAR(50) NOT NULL,
    DataHora DATETIME NOT NULL
);
