-- Example rows for the Eve stand-in: the store, cost center, stock type and employee that
-- example/braneza.ini names, and one customer to import.
INSERT INTO T_SoStore (SoStoreId, SoStoreNameTx, SoStoreNoTx) VALUES (901, 'Nelson Dive Shop', '1') ON CONFLICT DO NOTHING;
INSERT INTO T_CCCostCenter (CCCostCenterId, CCCostCenterTx) VALUES (901, 'Workshop') ON CONFLICT DO NOTHING;
INSERT INTO T_STStockType (STStockTypeId, STStockTypeTx) VALUES (901, 'Cylinder Test') ON CONFLICT DO NOTHING;
INSERT INTO T_EmEmp (EmEmpId, EmInitialsTx_N) VALUES (901, 'CYL') ON CONFLICT DO NOTHING;
INSERT INTO T_CuCust (CuCustId, CuStoreId, CuFirstNameTx, CuLastNameTx, CuEMailTx_N, CuCustNumberTx_N, CuTelMobileTx_N)
    VALUES (901, 901, 'Mere', 'Parata', 'mere.parata@example.test', 'C901', '021 555 0101') ON CONFLICT DO NOTHING;
