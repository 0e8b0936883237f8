-- Replaces SQL Server's Northwind database, not to be had here: its "Order Details" table and a few of its rows.
DROP TABLE IF EXISTS "Order Details";

CREATE TABLE "Order Details" (
    "OrderID" int NOT NULL,
    "ProductID" int NOT NULL,
    "UnitPrice" numeric(19, 4) NOT NULL,
    "Quantity" smallint NOT NULL,
    "Discount" real NOT NULL,
    CONSTRAINT "PK_Order_Details" PRIMARY KEY ("OrderID", "ProductID"),
    CONSTRAINT "CK_Discount" CHECK ("Discount" >= 0 AND "Discount" <= 1),
    CONSTRAINT "CK_Quantity" CHECK ("Quantity" > 0),
    CONSTRAINT "CK_UnitPrice" CHECK ("UnitPrice" >= 0)
);

INSERT INTO "Order Details" VALUES
    (10248, 11, 14, 12, 0),
    (10248, 42, 9.8, 10, 0),
    (10248, 72, 34.8, 5, 0),
    (10249, 14, 18.6, 9, 0),
    (10249, 51, 42.4, 40, 0),
    (10250, 41, 7.7, 10, 0),
    (10250, 51, 42.4, 35, 0.15);
