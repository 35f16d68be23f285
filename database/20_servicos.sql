-- Services: service units (Unidade), service types (TipoServico), the services linked to a contract
-- (ItemServicoVinculado), measurements (Medicao) and their items (ItemMedicao), with the views their lists and the
-- measurement report read. The attribute-driven classes send one @parameter per property (not [GetOnly]), so the
-- Add and Update procedures take exactly those; the included/changed date-times are set here.

CREATE TABLE Servicos_Unidades (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(50) NOT NULL
);

CREATE TABLE Servicos_Tipos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(100) NOT NULL,
    IdentificacaoRapida VARCHAR(50) NOT NULL DEFAULT '',
    Vinculo VARCHAR(50) NOT NULL DEFAULT '',
    Desconto TINYINT(1) NOT NULL DEFAULT 0,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    UnidadeId CHAR(36) NOT NULL,
    CentroCustoId CHAR(36) NOT NULL,
    CONSTRAINT FK_Servicos_Tipos_Servicos_Unidades FOREIGN KEY (UnidadeId) REFERENCES Servicos_Unidades (Id),
    CONSTRAINT FK_Servicos_Tipos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE TABLE Servicos_ItensServicosVinculados (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContratoId CHAR(36) NOT NULL,
    ServicoTipoId CHAR(36) NOT NULL,
    ValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    TipoApuracao VARCHAR(2) NOT NULL DEFAULT '',
    ComissaoValorUnitario DECIMAL(18,2) NOT NULL DEFAULT 0,
    CentroCustoId CHAR(36) NOT NULL,
    IncluidoDataHora DATETIME NOT NULL,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    CONSTRAINT IX_ContratoId_ServicoTipoId UNIQUE (ContratoId, ServicoTipoId),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Servicos_Tipos FOREIGN KEY (ServicoTipoId) REFERENCES Servicos_Tipos (Id),
    CONSTRAINT FK_Servicos_ItensServicosVinculados_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id)
);

CREATE VIEW Servicos_Tipos_View AS
SELECT t.Id, t.Nome, t.IdentificacaoRapida, t.Vinculo, t.Desconto, t.ValorUnitario, t.UnidadeId, t.CentroCustoId,
       u.Nome AS UnidadeNome, cc.Nome AS CentroCustoNome
FROM Servicos_Tipos t
JOIN Servicos_Unidades u ON u.Id = t.UnidadeId
JOIN Financeiro_CentrosCustos cc ON cc.Id = t.CentroCustoId;

CREATE VIEW Servicos_ItensServicosVinculados_View AS
SELECT i.Id, i.ContratoId, i.ServicoTipoId, i.ValorUnitario, i.TipoApuracao, i.ComissaoValorUnitario, i.CentroCustoId,
       i.IncluidoDataHora, i.UltimaAlteracaoDataHora, i.UltimaAlteracaoUsuario, u.Nome AS UnidadeNome,
       t.Nome AS ServicoTipoNome, t.ValorUnitario AS ServicoTipoValorUnitario, c.IndicacaoContatoId, t.UnidadeId,
       t.IdentificacaoRapida AS ServicoIdentificacaoRapida, t.Vinculo AS ServicoVinculo, t.Desconto AS ServicoDesconto,
       cc.Nome AS ServicoTipoCentroCusto, c.UnidadeOrganizacionalId
FROM Servicos_ItensServicosVinculados i
JOIN Servicos_Tipos t ON t.Id = i.ServicoTipoId
JOIN Servicos_Unidades u ON u.Id = t.UnidadeId
JOIN Financeiro_Contratos c ON c.Id = i.ContratoId
JOIN Financeiro_CentrosCustos cc ON cc.Id = t.CentroCustoId;

DELIMITER //

CREATE PROCEDURE Servicos_Unidades_Get(IN Id CHAR(36))
BEGIN
    SELECT u.Id, u.Nome FROM Servicos_Unidades u WHERE u.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_Tipos_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Add(IN Id CHAR(36), IN Nome VARCHAR(100), IN IdentificacaoRapida VARCHAR(50),
    IN Vinculo VARCHAR(50), IN Desconto TINYINT(1), IN ValorUnitario DECIMAL(18,2), IN UnidadeId CHAR(36),
    IN CentroCustoId CHAR(36))
BEGIN
    INSERT INTO Servicos_Tipos (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId)
    VALUES (Id, Nome, IdentificacaoRapida, Vinculo, Desconto, ValorUnitario, UnidadeId, CentroCustoId);
END //

CREATE PROCEDURE Servicos_Tipos_Update(IN Id CHAR(36), IN Nome VARCHAR(100), IN IdentificacaoRapida VARCHAR(50),
    IN Vinculo VARCHAR(50), IN Desconto TINYINT(1), IN ValorUnitario DECIMAL(18,2), IN UnidadeId CHAR(36),
    IN CentroCustoId CHAR(36))
BEGIN
    UPDATE Servicos_Tipos t
    SET t.Nome = Nome, t.IdentificacaoRapida = IdentificacaoRapida, t.Vinculo = Vinculo, t.Desconto = Desconto,
        t.ValorUnitario = ValorUnitario, t.UnidadeId = UnidadeId, t.CentroCustoId = CentroCustoId
    WHERE t.Id = Id;
END //

CREATE PROCEDURE Servicos_Tipos_Delete(IN Id CHAR(36))
BEGIN
    DELETE t FROM Servicos_Tipos t WHERE t.Id = Id;
END //

-- The rows of the view that meet the filter (a WHERE condition; empty: all).
CREATE PROCEDURE Servicos_Tipos_GetList(IN Filter TEXT)
BEGIN
    SET @sql = CONCAT('SELECT * FROM Servicos_Tipos_View', IF(IFNULL(Filter, '') = '', '', CONCAT(' WHERE ', Filter)), ' ORDER BY Nome');
    PREPARE consulta FROM @sql;
    EXECUTE consulta;
    DEALLOCATE PREPARE consulta;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_ItensServicosVinculados_View v WHERE v.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Add(IN Id CHAR(36), IN ContratoId CHAR(36), IN ServicoTipoId CHAR(36),
    IN ValorUnitario DECIMAL(18,2), IN TipoApuracao VARCHAR(2), IN UltimaAlteracaoUsuario VARCHAR(50),
    IN ComissaoValorUnitario DECIMAL(18,2), IN CentroCustoId CHAR(36))
BEGIN
    INSERT INTO Servicos_ItensServicosVinculados (Id, ContratoId, ServicoTipoId, ValorUnitario, TipoApuracao,
        ComissaoValorUnitario, CentroCustoId, IncluidoDataHora, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario)
    VALUES (Id, ContratoId, ServicoTipoId, ValorUnitario, TipoApuracao, ComissaoValorUnitario, CentroCustoId, NOW(),
        NOW(), UltimaAlteracaoUsuario);
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Update(IN Id CHAR(36), IN ContratoId CHAR(36),
    IN ServicoTipoId CHAR(36), IN ValorUnitario DECIMAL(18,2), IN TipoApuracao VARCHAR(2),
    IN UltimaAlteracaoUsuario VARCHAR(50), IN ComissaoValorUnitario DECIMAL(18,2), IN CentroCustoId CHAR(36))
BEGIN
    UPDATE Servicos_ItensServicosVinculados i
    SET i.ContratoId = ContratoId, i.ServicoTipoId = ServicoTipoId, i.ValorUnitario = ValorUnitario,
        i.TipoApuracao = TipoApuracao, i.ComissaoValorUnitario = ComissaoValorUnitario, i.CentroCustoId = CentroCustoId,
        i.UltimaAlteracaoDataHora = NOW(), i.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario
    WHERE i.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_Delete(IN Id CHAR(36))
BEGIN
    DELETE i FROM Servicos_ItensServicosVinculados i WHERE i.Id = Id;
END //

CREATE PROCEDURE Servicos_ItensServicosVinculados_GetList(IN ContratoId CHAR(36))
BEGIN
    SELECT v.* FROM Servicos_ItensServicosVinculados_View v WHERE v.ContratoId = ContratoId ORDER BY v.ServicoTipoNome;
END //

-- The services linked to the contract by name (all linked services when the contract is the empty Guid).
CREATE PROCEDURE Servicos_ItensServicosVinculados_GetList_Value(IN ContratoId CHAR(36))
BEGIN
    SELECT v.Id, v.ServicoTipoNome AS Nome FROM Servicos_ItensServicosVinculados_View v
    WHERE ContratoId = '00000000-0000-0000-0000-000000000000' OR v.ContratoId = ContratoId
    ORDER BY v.ServicoTipoNome;
END //

DELIMITER ;
