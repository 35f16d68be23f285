-- Cost centres and the chart of accounts: the columns that the contracts view shows.

CREATE TABLE Financeiro_CentrosCustos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(255) NOT NULL
);

CREATE TABLE Financeiro_PlanosContas (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(255) NOT NULL
);
