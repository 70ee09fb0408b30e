/*
 * Stand-in for N7018ANativeDriver.dll, the N7018A fixture's USB driver (a USB-to-I2C/SPI/GPIO
 * adapter, VID 0x04B4 PID 0x000A), with the functions that CypressDriver calls. It simulates one
 * fixture behind the adapter, in memory, for this process:
 *  - GPIO 0 (FPGA_PROG): while 1 the FPGA is held in configuration and SPI writes go to it; on the
 *    fall to 0 it starts if it got at least 4 bytes, and its version register (0) holds the first
 *    4 bytes of that bitstream. An unconfigured FPGA does not answer on I2C.
 *  - GPIO 1 (PD_HOLD): while 1 the USB PD controller is held in reset and SPI reaches its flash
 *    (256 KiB; read, page program, sector/block erase, write enable, status). On the fall to 0 the
 *    controller boots: its registers start from the flash image, a list of records
 *    [register][length][bytes], ended by 0xFF.
 *  - FPGA, I2C 0x76: 32-bit registers, least significant byte first. Register 4 bits 0-7 are the
 *    CC relays: closing them attaches the port partner, opening them detaches it. Registers 0x10
 *    and 0x11 read the ADC (12 bits, 33 V full scale) at VBUS and at the power connector.
 *  - USB PD controller, I2C 0x38: registers of up to 64 bytes; a write is [register][count][data],
 *    a read answers [count][data]. A 4-character command written to register 0x08 runs at once:
 *    register 0x08 is cleared (or reads "!CMD" for an unknown command) and register 0x09 holds the
 *    result code (0 = done).
 * The port partner is a twin fixture: it answers "GSrC"/"GSkC" with this controller's own
 * transmit source (0x32) / sink (0x33) capabilities, copied into 0x30 / 0x31. On attach the
 * contract (0x34) is the last PDO of the transmit source capabilities when register 0x28 byte 0
 * says source (1), else of the transmit sink capabilities; VBUS then has that PDO's voltage.
 * N7018A_STUB_DEVICES (default 1) sets how many fixtures are plugged in.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum {
    CY_SUCCESS = 0,
    CY_ERROR_INVALID_PARAMETER = 5,
    CY_ERROR_REQUEST_FAILED = 6,
    CY_ERROR_DEVICE_NOT_FOUND = 10,
    CY_ERROR_INVALID_HANDLE = 14,
    CY_ERROR_I2C_NAK_ERROR = 17,
};

#define VID 0x04B4
#define PID 0x000A
#define FPGA_ADDR 0x76
#define PD_ADDR 0x38
#define FLASH_SIZE (256 * 1024)
#define NUM_GPIOS 16
#define GPIO_FPGA_PROG 0
#define GPIO_PD_HOLD 1

typedef struct { uint8_t len; uint8_t data[64]; } pd_register;

static int initialized, opened;
static uint8_t gpio[NUM_GPIOS];
static int fpga_configured;
static uint32_t fpga_reg[256], fpga_version, bitstream_len;
static uint8_t bitstream_head[4];
static int pd_running;
static pd_register pd_reg[256];
static uint8_t flash[FLASH_SIZE];
static int flash_write_enabled;

static int device_count(void)
{
    const char *count = getenv("N7018A_STUB_DEVICES");
    return count ? atoi(count) : 1;
}

static int cc_closed(void) { return fpga_configured && (fpga_reg[4] & 0xFF) != 0; }

static uint32_t word_at(const uint8_t *bytes)
{
    return bytes[0] | bytes[1] << 8 | bytes[2] << 16 | (uint32_t)bytes[3] << 24;
}

static void set_register(int reg, const uint8_t *data, int len)
{
    pd_reg[reg].len = (uint8_t)len;
    memset(pd_reg[reg].data, 0, sizeof pd_reg[reg].data);
    if (data)
        memcpy(pd_reg[reg].data, data, len);
}

static double vbus_volts(void)
{
    uint32_t pdo = word_at(pd_reg[0x34].data);
    return cc_closed() ? ((pdo >> 10) & 0x3FF) * 0.05 : 0.0;
}

static void attach(void)
{
    int source = pd_reg[0x28].len > 0 && (pd_reg[0x28].data[0] & 3) == 1;
    /* source capabilities: count, 2 bytes, PDOs; sink capabilities: count, PDOs */
    const uint8_t *caps = source ? pd_reg[0x32].data : pd_reg[0x33].data;
    int first = source ? 3 : 1, count = caps[0] & 7;
    uint8_t contract[6] = {0}, status[4] = {0}, data_status[4] = {0};

    if (count > 0)
        memcpy(contract, caps + first + (count - 1) * 4, 4);
    status[0] = 0x01 | (source ? 0x60 : 0x00);           /* plug present, provider + DFP */
    data_status[0] = 0x11;                               /* data connection, USB2 */
    if (pd_reg[0x51].len >= 3 && pd_reg[0x51].data[2])
        data_status[1] = 0x01;                           /* DisplayPort pin assignment set */
    set_register(0x34, contract, 6);
    set_register(0x1A, status, 4);
    set_register(0x5F, data_status, 4);
}

static void detach(void)
{
    set_register(0x34, NULL, 6);
    set_register(0x1A, NULL, 4);
    set_register(0x5F, NULL, 4);
}

static void pd_boot(void)
{
    int pos = 0;
    memset(pd_reg, 0, sizeof pd_reg);
    while (pos + 2 <= FLASH_SIZE && flash[pos] != 0xFF && flash[pos + 1] <= 64
           && pos + 2 + flash[pos + 1] <= FLASH_SIZE) {
        set_register(flash[pos], flash + pos + 2, flash[pos + 1]);
        pos += 2 + flash[pos + 1];
    }
    pd_running = 1;
    if (cc_closed())
        attach();
}

static void init(void)
{
    if (initialized)
        return;
    initialized = 1;
    memset(flash, 0xFF, sizeof flash);
    pd_boot();
}

static int ready(void)
{
    init();
    if (device_count() < 1)
        return CY_ERROR_DEVICE_NOT_FOUND;
    return opened ? CY_SUCCESS : CY_ERROR_INVALID_HANDLE;
}

/* Copies a transmit capabilities register into a receive one: count byte, then the PDOs. */
static void partner_capabilities(int rx, int tx, int first)
{
    uint8_t caps[29] = {0};
    int count = pd_reg[tx].data[0] & 7;
    caps[0] = (uint8_t)count;
    memcpy(caps + 1, pd_reg[tx].data + first, count * 4);
    set_register(rx, caps, sizeof caps);
}

static void run_command(void)
{
    uint8_t result = 0;
    const uint8_t *cmd = pd_reg[0x08].data;

    if (memcmp(cmd, "GSrC", 4) == 0 || memcmp(cmd, "GSkC", 4) == 0) {
        if (!cc_closed())
            result = 1;                                  /* no port partner */
        else if (cmd[2] == 'r')
            partner_capabilities(0x30, 0x32, 3);
        else
            partner_capabilities(0x31, 0x33, 1);
    } else {
        set_register(0x08, (const uint8_t *)"!CMD", 4);
        return;
    }
    set_register(0x09, &result, 1);
    set_register(0x08, NULL, 4);
}

static uint32_t fpga_read(int reg)
{
    if (reg == 0x10 || reg == 0x11) {
        double volts = reg == 0x10 ? vbus_volts() : 0.0;
        return (uint32_t)(volts / 33.0 * 4095 + 0.5) & 0xFFF;
    }
    return reg == 0 ? fpga_version : fpga_reg[reg & 0xFF];
}

static void fpga_write(const uint8_t *bytes, uint32_t len)
{
    int was_closed = cc_closed();
    for (uint32_t i = 1; i < len; i++) {
        int reg = (bytes[0] + (i - 1) / 4) & 0xFF, shift = 8 * ((i - 1) % 4);
        if (reg != 0 && reg != 0x10 && reg != 0x11)
            fpga_reg[reg] = (fpga_reg[reg] & ~(0xFFu << shift)) | (uint32_t)bytes[i] << shift;
    }
    if (pd_running && !was_closed && cc_closed())
        attach();
    else if (pd_running && was_closed && !cc_closed())
        detach();
}

int GetNumberOfMfgDevices(uint8_t *num, uint16_t vid, uint16_t pid)
{
    init();
    *num = (vid == VID && pid == PID) ? (uint8_t)device_count() : 0;
    return CY_SUCCESS;
}

int OpenDevices(uint16_t vid, uint16_t pid, uint8_t interface_num)
{
    init();
    if (vid != VID || pid != PID || device_count() != 1)
        return CY_ERROR_DEVICE_NOT_FOUND;
    opened = 1;
    return CY_SUCCESS;
}

int CloseDevices(void)
{
    int status = ready();
    opened = 0;
    return status;
}

int I2cWrite(uint8_t *buffer, uint32_t device, uint32_t address, uint32_t num_address_bytes,
             uint32_t length, uint32_t timeout_ms)
{
    uint8_t wire[4 + 256];
    uint32_t n = 0;
    int status = ready();
    if (status != CY_SUCCESS)
        return status;
    if (num_address_bytes > 4 || length > 256)
        return CY_ERROR_INVALID_PARAMETER;
    for (int i = (int)num_address_bytes - 1; i >= 0; i--)
        wire[n++] = (uint8_t)(address >> (8 * i));
    memcpy(wire + n, buffer, length);
    n += length;
    if (n == 0)
        return CY_SUCCESS;

    if (device == FPGA_ADDR && fpga_configured) {
        fpga_write(wire, n);
    } else if (device == PD_ADDR && pd_running) {
        if (n >= 2) {
            uint32_t count = wire[1] < n - 2 ? wire[1] : n - 2;
            set_register(wire[0], wire + 2, count > 64 ? 64 : (int)count);
            if (wire[0] == 0x08)
                run_command();
        }
    } else {
        return CY_ERROR_I2C_NAK_ERROR;
    }
    return CY_SUCCESS;
}

int I2cRead(uint8_t *buffer, uint32_t device, uint32_t address, uint32_t num_address_bytes,
            uint32_t length, uint32_t timeout_ms)
{
    int reg = address & 0xFF, status = ready();
    if (status != CY_SUCCESS)
        return status;

    if (device == FPGA_ADDR && fpga_configured) {
        for (uint32_t i = 0; i < length; i++)
            buffer[i] = (uint8_t)(fpga_read(reg + i / 4) >> (8 * (i % 4)));
    } else if (device == PD_ADDR && pd_running) {
        memset(buffer, 0, length);
        if (length > 0)
            buffer[0] = pd_reg[reg].len;
        for (uint32_t i = 1; i < length && i <= 64; i++)
            buffer[i] = pd_reg[reg].data[i - 1];
    } else {
        return CY_ERROR_I2C_NAK_ERROR;
    }
    return CY_SUCCESS;
}

/* One SPI transfer to the flash; read is NULL for a write-only transfer. */
static void flash_transfer(const uint8_t *write, uint8_t *read, uint32_t length)
{
    uint32_t address = length >= 4 ? (write[1] << 16 | write[2] << 8 | write[3]) % FLASH_SIZE : 0;
    if (read)
        memset(read, 0xFF, length);
    switch (write[0]) {
    case 0x05:                                            /* read status: never busy */
        if (read && length >= 2)
            read[1] = flash_write_enabled ? 0x02 : 0x00;
        break;
    case 0x06:
        flash_write_enabled = 1;
        break;
    case 0x03:
        for (uint32_t i = 4; read && i < length; i++)
            read[i] = flash[(address + i - 4) % FLASH_SIZE];
        break;
    case 0x02:                                            /* page program wraps within its page */
        for (uint32_t i = 4; flash_write_enabled && i < length; i++)
            flash[(address & ~0xFFu) | ((address + i - 4) & 0xFF)] &= write[i];
        flash_write_enabled = 0;
        break;
    case 0x20:
    case 0xD8: {
        uint32_t size = write[0] == 0x20 ? 4096 : 65536;
        if (flash_write_enabled && length >= 4)
            memset(flash + (address & ~(size - 1)), 0xFF, size);
        flash_write_enabled = 0;
        break;
    }
    }
}

static void fpga_configure(const uint8_t *data, uint32_t length)
{
    for (uint32_t i = 0; i < length && bitstream_len + i < 4; i++)
        bitstream_head[bitstream_len + i] = data[i];
    bitstream_len += length;
}

int SpiWrite(uint8_t *buffer, uint32_t length, uint32_t timeout_ms)
{
    int status = ready();
    if (status != CY_SUCCESS)
        return status;
    if (gpio[GPIO_FPGA_PROG] && gpio[GPIO_PD_HOLD])
        return CY_ERROR_REQUEST_FAILED;
    if (gpio[GPIO_FPGA_PROG])
        fpga_configure(buffer, length);
    else if (gpio[GPIO_PD_HOLD] && length > 0)
        flash_transfer(buffer, NULL, length);
    return CY_SUCCESS;
}

int SpiRead(uint8_t *read_buffer, uint8_t *write_buffer, uint32_t length, uint32_t timeout_ms)
{
    int status = ready();
    if (status != CY_SUCCESS)
        return status;
    if (gpio[GPIO_FPGA_PROG] && gpio[GPIO_PD_HOLD])
        return CY_ERROR_REQUEST_FAILED;
    if (gpio[GPIO_PD_HOLD] && length > 0)
        flash_transfer(write_buffer, read_buffer, length);
    else
        memset(read_buffer, 0xFF, length);                /* nothing drives the bus */
    return CY_SUCCESS;
}

int SetGpioValue(uint8_t gpio_number, uint8_t value)
{
    int status = ready(), old;
    if (status != CY_SUCCESS)
        return status;
    if (gpio_number >= NUM_GPIOS)
        return CY_ERROR_INVALID_PARAMETER;
    old = gpio[gpio_number];
    gpio[gpio_number] = value ? 1 : 0;

    if (gpio_number == GPIO_FPGA_PROG && !old && value) {
        if (pd_running && cc_closed())
            detach();
        fpga_configured = 0;
        bitstream_len = 0;
        memset(fpga_reg, 0, sizeof fpga_reg);
    } else if (gpio_number == GPIO_FPGA_PROG && old && !value) {
        fpga_configured = bitstream_len >= 4;
        fpga_version = fpga_configured ? word_at(bitstream_head) : 0;
    } else if (gpio_number == GPIO_PD_HOLD && !old && value) {
        pd_running = 0;
    } else if (gpio_number == GPIO_PD_HOLD && old && !value) {
        pd_boot();
    }
    return CY_SUCCESS;
}

int GetGpioValue(uint8_t gpio_number, uint8_t *value)
{
    int status = ready();
    if (status != CY_SUCCESS)
        return status;
    if (gpio_number >= NUM_GPIOS)
        return CY_ERROR_INVALID_PARAMETER;
    *value = gpio[gpio_number];
    return CY_SUCCESS;
}
